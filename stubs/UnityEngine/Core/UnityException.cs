// Stand-in for Unity's UnityEngine.UnityException: what the engine throws for a misuse, such as a child index out of bounds.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}
}
