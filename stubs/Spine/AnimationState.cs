// Stand-in for the Spine runtime's animation state (namespace Spine: AnimationState, TrackEntry,
// Animation, Event, EventData). No skeleton data is loaded, so an animation has no length and no
// timeline: every animation plays for one frame. On each track the entries play one after another:
// SetAnimation starts its entry at once (ending the one it replaces and dropping the queued ones);
// AddAnimation queues its entry after the last one, or starts it at once when the track is empty
// or its animation has already completed. An entry ends `delay` seconds after it starts, at the
// earliest on the next frame (UnityEngine.Engine.After): it fires Complete; a looping entry stays
// on its track and fires no End (Complete only once), a non-looping one fires End, and the next
// queued entry starts. GetCurrent returns the entry last started on the track, until ClearTracks.
// Each event goes to the entry's own listeners first, then to the state's. Spine.Event (timeline
// events) never fires: there are no timelines. Once the component that owns the state is
// destroyed, nothing more fires.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

		public event TrackEntryDelegate Start;
		public event TrackEntryDelegate End;
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		// The component that made this state (SkeletonAnimation, SkeletonGraphic).
		private readonly UnityEngine.Object owner;
		private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
		private readonly Dictionary<int, List<TrackEntry>> queued = new Dictionary<int, List<TrackEntry>>();

		internal AnimationState(UnityEngine.Object owner)
		{
			this.owner = owner;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Queue(trackIndex).Clear();
			TrackEntry entry = new TrackEntry(trackIndex, new Animation(animationName), loop, 0f);
			Begin(entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = new TrackEntry(trackIndex, new Animation(animationName), loop, delay);
			TrackEntry playing = GetCurrent(trackIndex);
			List<TrackEntry> queue = Queue(trackIndex);
			if (playing == null || (playing.completed && queue.Count == 0))
			{
				Begin(entry);
			}
			else
			{
				queue.Add(entry);
			}
			return entry;
		}

		/// <summary>
		/// The entry last started on the track, or null.
		/// </summary>
		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return current.TryGetValue(trackIndex, out entry) ? entry : null;
		}

		/// <summary>
		/// Empties every track: the playing entries end and the queued ones are dropped.
		/// </summary>
		public void ClearTracks()
		{
			foreach (int trackIndex in new List<int>(current.Keys))
			{
				Queue(trackIndex).Clear();
				TrackEntry entry = current[trackIndex];
				current.Remove(trackIndex);
				FireEnd(entry);
			}
		}

		/// <summary>
		/// Spine advances its tracks here; with no timelines the entries move on by frames instead, so
		/// there is nothing to advance.
		/// </summary>
		public void Update(float delta)
		{
		}

		private List<TrackEntry> Queue(int trackIndex)
		{
			List<TrackEntry> queue;
			if (!queued.TryGetValue(trackIndex, out queue))
			{
				queue = new List<TrackEntry>();
				queued[trackIndex] = queue;
			}
			return queue;
		}

		private void Begin(TrackEntry entry)
		{
			TrackEntry replaced = GetCurrent(entry.TrackIndex);
			current[entry.TrackIndex] = entry;
			if (replaced != null)
			{
				FireEnd(replaced);
			}
			entry.RaiseStart();
			if (Start != null)
			{
				Start(entry);
			}
			Engine.After(Math.Max(entry.Delay, 0f), () => Finish(entry));
		}

		private void Finish(TrackEntry entry)
		{
			if (OwnerDestroyed() || GetCurrent(entry.TrackIndex) != entry)
			{
				return;
			}
			entry.completed = true;
			entry.RaiseComplete();
			if (Complete != null)
			{
				Complete(entry);
			}
			// A listener may have set another animation on this track already.
			if (OwnerDestroyed() || GetCurrent(entry.TrackIndex) != entry)
			{
				return;
			}
			List<TrackEntry> queue = Queue(entry.TrackIndex);
			if (queue.Count > 0)
			{
				TrackEntry next = queue[0];
				queue.RemoveAt(0);
				Begin(next);
			}
			else if (!entry.Loop)
			{
				FireEnd(entry);
			}
		}

		private void FireEnd(TrackEntry entry)
		{
			if (entry.ended)
			{
				return;
			}
			entry.ended = true;
			entry.RaiseEnd();
			if (End != null)
			{
				End(entry);
			}
		}

		private bool OwnerDestroyed()
		{
			return !ReferenceEquals(owner, null) && owner == null;
		}
	}

	/// <summary>
	/// One animation set or queued on a track.
	/// </summary>
	public class TrackEntry
	{
		public event AnimationState.TrackEntryDelegate Start;
		public event AnimationState.TrackEntryDelegate End;
		public event AnimationState.TrackEntryDelegate Complete;

		public Animation animation;

		internal bool completed;
		internal bool ended;

		internal TrackEntry(int trackIndex, Animation animation, bool loop, float delay)
		{
			TrackIndex = trackIndex;
			this.animation = animation;
			Loop = loop;
			Delay = delay;
		}

		public Animation Animation
		{
			get { return animation; }
		}

		public int TrackIndex { get; private set; }

		public bool Loop { get; set; }

		public float Delay { get; set; }

		internal void RaiseStart()
		{
			if (Start != null)
			{
				Start(this);
			}
		}

		internal void RaiseEnd()
		{
			if (End != null)
			{
				End(this);
			}
		}

		internal void RaiseComplete()
		{
			if (Complete != null)
			{
				Complete(this);
			}
		}

		public override string ToString()
		{
			return animation.Name;
		}
	}

	/// <summary>
	/// An animation by name; with no skeleton data its duration is 0.
	/// </summary>
	public class Animation
	{
		public float duration;

		public Animation(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A timeline event fired by an animation (by AnimationState.Event).
	/// </summary>
	public class Event
	{
		public Event(EventData data)
		{
			Data = data;
		}

		public EventData Data { get; private set; }
	}

	public class EventData
	{
		public EventData(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
