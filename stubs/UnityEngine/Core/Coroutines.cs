// Stand-in for Unity's coroutine machinery: Coroutine, YieldInstruction and the yield instructions the game uses
// (WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate; CustomYieldInstruction, the base of WWW), run by the
// frames of the Engine stand-in. A nested IEnumerator or Coroutine is waited for; a routine ends with its object's
// deactivation or destruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			FixedUpdate,
			EndOfFrame,
			Custom,
			Async,
			Routine
		}

		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal Wait m_wait;
		internal int m_waitFrame;
		internal double m_waitUntil;
		internal object m_waitOn;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine()
		{
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Unity builds WaitUntil, WaitWhile and WaitForSecondsRealtime on this class, and this stub
	/// has none of them.
	/// </summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	// The running coroutines and how each frame resumes them (not part of Unity's surface).
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_root = routine;
			co.m_methodName = methodName;
			co.m_stack.Push(routine);
			s_running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_running)
				co.m_done = true;
			s_running.Clear();
		}

		static void End(Coroutine co, bool finished)
		{
			if (co.m_done)
				return;
			co.m_done = true;
			co.m_stack.Clear();
			s_running.Remove(co);
			if (!finished)
				return;
			// a coroutine waiting on this one goes on at once, in the same frame
			foreach (Coroutine waiter in co.m_waiters.ToArray())
				if (!waiter.m_done && waiter.m_wait == Coroutine.Wait.Routine && ReferenceEquals(waiter.m_waitOn, co))
					Advance(waiter);
			co.m_waiters.Clear();
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (ReferenceEquals(co.m_owner, owner) && ReferenceEquals(co.m_root, routine))
					End(co, false);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_owner, owner))
				End(routine, false);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (ReferenceEquals(co.m_owner, owner) && co.m_methodName == methodName)
					End(co, false);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (ReferenceEquals(co.m_owner, owner))
					End(co, false);
		}

		static bool KeepWaiting(Coroutine co, CustomYieldInstruction custom)
		{
			try
			{
				return custom.keepWaiting;
			}
			catch (Exception e)
			{
				Engine.LogCaught(e);
				End(co, false);
				return true;
			}
		}

		// runs the routine until it yields something to wait for, or ends
		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0)
				{
					End(co, true);
					return;
				}
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.LogCaught(e);
					End(co, false);
					return;
				}
				if (co.m_done)
					return;
				if (!moved)
				{
					co.m_stack.Pop();
					continue;
				}
				if (SetWait(co, top.Current))
					return;
			}
		}

		// true when the coroutine must wait; false to go on at once
		static bool SetWait(Coroutine co, object yielded)
		{
			co.m_waitFrame = Time.frameCount;
			co.m_waitOn = null;
			if (yielded is WaitForSeconds)
			{
				co.m_wait = Coroutine.Wait.Seconds;
				co.m_waitUntil = Time.s_time + ((WaitForSeconds)yielded).m_Seconds;
				return true;
			}
			if (yielded is WaitForEndOfFrame)
			{
				co.m_wait = Coroutine.Wait.EndOfFrame;
				return true;
			}
			if (yielded is WaitForFixedUpdate)
			{
				co.m_wait = Coroutine.Wait.FixedUpdate;
				return true;
			}
			if (yielded is Coroutine)
			{
				Coroutine other = (Coroutine)yielded;
				if (other.m_done)
					return false;
				co.m_wait = Coroutine.Wait.Routine;
				co.m_waitOn = other;
				other.m_waiters.Add(co);
				return true;
			}
			if (yielded is CustomYieldInstruction)
			{
				CustomYieldInstruction custom = (CustomYieldInstruction)yielded;
				if (!KeepWaiting(co, custom))
					return false;
				co.m_wait = Coroutine.Wait.Custom;
				co.m_waitOn = custom;
				return true;
			}
			if (yielded is AsyncOperation)
			{
				co.m_wait = Coroutine.Wait.Async;
				co.m_waitOn = yielded;
				return true;
			}
			if (yielded is IEnumerator)
			{
				co.m_stack.Push((IEnumerator)yielded);
				return false;
			}
			co.m_wait = Coroutine.Wait.NextFrame;
			return true;
		}

		static bool Due(Coroutine co)
		{
			switch (co.m_wait)
			{
				case Coroutine.Wait.NextFrame:
					return co.m_waitFrame < Time.frameCount;
				case Coroutine.Wait.Seconds:
					return co.m_waitFrame < Time.frameCount && Time.s_time + Engine.Epsilon >= co.m_waitUntil;
				case Coroutine.Wait.Custom:
					return !KeepWaiting(co, (CustomYieldInstruction)co.m_waitOn);
				case Coroutine.Wait.Async:
					return co.m_waitFrame < Time.frameCount && ((AsyncOperation)co.m_waitOn).isDone;
				default:
					return false;
			}
		}

		static void Resume(Predicate<Coroutine> due)
		{
			foreach (Coroutine co in s_running.ToArray())
			{
				if (co.m_done)
					continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
				{
					End(co, false);
					continue;
				}
				if (due(co) && !co.m_done)
					Advance(co);
			}
		}

		internal static void ResumeFixedUpdate()
		{
			Resume(co => co.m_wait == Coroutine.Wait.FixedUpdate && co.m_waitFrame < Time.frameCount);
		}

		internal static void ResumeUpdate()
		{
			Resume(Due);
		}

		internal static void ResumeEndOfFrame()
		{
			Resume(co => co.m_wait == Coroutine.Wait.EndOfFrame);
		}
	}
}
