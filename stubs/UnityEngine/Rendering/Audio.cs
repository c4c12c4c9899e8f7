// Stand-in for Unity's UnityEngine.AudioSource and AudioClip, and UnityEngine.Audio's AudioMixer,
// AudioMixerSnapshot and AudioMixerGroup. There is no sound device: a source takes its settings
// and Play/Stop as plain calls and is never playing; a clip has no samples, so its length is 0.
// A mixer holds the parameters set on it and hands out one snapshot object per name.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip()
		{
		}

		public float length
		{
			get { return 0f; }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private AudioClip m_clip;
		private float m_time;
		private float m_volume = 1f;
		private float m_pitch = 1f;
		private bool m_loop;
		private AudioMixerGroup m_outputAudioMixerGroup;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		// The playback position in seconds; a clip of no samples only starts at 0.
		public float time
		{
			get { return m_time; }
			set { m_time = m_clip != null ? Mathf.Clamp(value, 0f, m_clip.length) : 0f; }
		}

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_pitch; }
			set { m_pitch = value; }
		}

		public bool loop
		{
			get { return m_loop; }
			set { m_loop = value; }
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return m_outputAudioMixerGroup; }
			set { m_outputAudioMixerGroup = value; }
		}

		public bool isPlaying
		{
			get { return false; }
		}

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot(string name)
		{
			this.name = name;
		}

		public void TransitionTo(float timeToReach)
		{
		}
	}

	public class AudioMixer : Object
	{
		private readonly Dictionary<string, AudioMixerSnapshot> m_snapshots = new Dictionary<string, AudioMixerSnapshot>();
		private readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot snapshot;
			if (!m_snapshots.TryGetValue(name, out snapshot))
			{
				snapshot = new AudioMixerSnapshot(name);
				m_snapshots[name] = snapshot;
			}
			return snapshot;
		}

		public bool SetFloat(string name, float value)
		{
			m_parameters[name] = value;
			return true;
		}

		// False (value 0) for a parameter that was never set: no mixer asset exposes any.
		public bool GetFloat(string name, out float value)
		{
			return m_parameters.TryGetValue(name, out value);
		}
	}
}
