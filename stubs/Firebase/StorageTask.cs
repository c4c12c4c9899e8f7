// Stand-in for the Tasks that Firebase Storage hands back. Each ends on a later frame, on the main
// thread, and runs the continuations given to its ContinueWith there, in order, once it has ended
// (as Firebase.Extensions' ContinueWithOnMainThread would): the game's continuations touch Unity
// objects, which only the main thread may do.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
	public class StorageTask : Task
	{
		readonly FrameContinuations m_continuations = new FrameContinuations();

		internal StorageTask(Exception error) : this(delegate () { throw error; })
		{
		}

		internal StorageTask(Action work) : base(work)
		{
			Engine.After(0, delegate ()
			{
				RunSynchronously();
				m_continuations.End();
			});
		}

		public new Task ContinueWith(Action<Task> continuationAction)
		{
			return m_continuations.Add(delegate () { continuationAction(this); });
		}
	}

	public class StorageTask<TResult> : Task<TResult>
	{
		readonly FrameContinuations m_continuations = new FrameContinuations();

		internal StorageTask(Exception error) : base(delegate () { throw error; })
		{
			Engine.After(0, delegate ()
			{
				RunSynchronously();
				m_continuations.End();
			});
		}

		public new Task ContinueWith(Action<Task<TResult>> continuationAction)
		{
			return m_continuations.Add(delegate () { continuationAction(this); });
		}
	}

	// The continuations waiting for one task. Each gives back a Task that ends when it has run, and
	// that holds the exception it threw, as a continuation task does.
	class FrameContinuations
	{
		bool m_ended;
		readonly List<Action> m_waiting = new List<Action>();

		public Task Add(Action continuation)
		{
			TaskCompletionSource<object> finished = new TaskCompletionSource<object>();
			Action run = delegate ()
			{
				try
				{
					continuation();
					finished.SetResult(null);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					finished.SetException(e);
				}
			};
			if (m_ended)
			{
				Engine.After(0, run);
			}
			else
			{
				m_waiting.Add(run);
			}
			return finished.Task;
		}

		public void End()
		{
			m_ended = true;
			foreach (Action run in m_waiting)
			{
				run();
			}
			m_waiting.Clear();
		}
	}
}
