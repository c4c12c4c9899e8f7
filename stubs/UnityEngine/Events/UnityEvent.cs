// Stand-in for Unity's UnityEngine.Events: UnityEvent, UnityEvent<T0>, the UnityAction delegates and
// UnityEventCallState. Listeners are held in one list in the order they were added; the listener at
// index i counts as persistent listener i (no scene files are loaded, so the listeners that the
// Inspector would hold are the ones added first). A listener switched Off is skipped by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum UnityEventCallState
	{
		Off = 0,
		EditorAndRuntime = 1,
		RuntimeOnly = 2
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		private sealed class Call
		{
			public Delegate listener;
			public UnityEventCallState state = UnityEventCallState.RuntimeOnly;
		}

		// Listeners added in code are not serialized: a copy of the event starts without them.
		[NonSerialized]
		private List<Call> m_calls;

		private List<Call> Calls
		{
			get
			{
				if (m_calls == null)
					m_calls = new List<Call>();
				// Instantiate copies an event's list without its delegates (Unity does not copy listeners
				// added in code), so such empty entries are dropped.
				m_calls.RemoveAll(c => c.listener == null);
				return m_calls;
			}
		}

		protected void AddCall(Delegate listener)
		{
			Calls.Add(new Call { listener = listener });
		}

		protected void RemoveCall(Delegate listener)
		{
			Calls.RemoveAll(c => c.listener.Equals(listener));
		}

		public void RemoveAllListeners()
		{
			Calls.Clear();
		}

		public int GetPersistentEventCount()
		{
			return Calls.Count;
		}

		public void SetPersistentListenerState(int index, UnityEventCallState state)
		{
			if (index >= 0 && index < Calls.Count)
				Calls[index].state = state;
		}

		// The listeners to call now: a listener added or removed during Invoke takes effect next time.
		protected List<Delegate> ActiveListeners()
		{
			List<Delegate> active = new List<Delegate>();
			foreach (Call c in Calls)
				if (c.state != UnityEventCallState.Off)
					active.Add(c.listener);
			return active;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate d in ActiveListeners())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in ActiveListeners())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
