// Stand-in for Unity's UnityEngine.AsyncOperation: the progress of a scene load or unload, a resource load or a
// web request, finished by the Engine stand-in on a later frame; a coroutine that yields it waits until done.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;
		float m_progress;

		public bool allowSceneActivation = true;

		public bool isDone
		{
			get { return m_isDone; }
		}

		public float progress
		{
			get { return m_progress; }
		}

		internal void SetProgress(float progress)
		{
			m_progress = progress;
		}

		internal void Finish()
		{
			if (m_isDone)
				return;
			m_progress = 1f;
			m_isDone = true;
		}
	}
}
