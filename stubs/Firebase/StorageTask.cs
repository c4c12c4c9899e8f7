// Stand-in for the Tasks that Firebase Storage hands back. Each ends on a later frame, on the main
// thread; a continuation given TaskScheduler.FromCurrentSynchronizationContext() then runs on the main
// thread too, through the Unity stand-in's SynchronizationContext.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
	public class StorageTask : Task
	{
		internal StorageTask(Exception error) : this(delegate () { throw error; })
		{
		}

		internal StorageTask(Action work) : base(work)
		{
			Engine.After(0, RunSynchronously);
		}
	}

	public class StorageTask<TResult> : Task<TResult>
	{
		internal StorageTask(Exception error) : base(delegate () { throw error; })
		{
			Engine.After(0, RunSynchronously);
		}
	}
}
