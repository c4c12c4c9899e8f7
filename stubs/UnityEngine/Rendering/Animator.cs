// Stand-in for Unity's UnityEngine.Animator and AnimatorStateInfo. It plays no clips (there is no
// animation data), so parameters and Play are taken and nothing moves; the current state has no
// length.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private float m_length;

		public float length
		{
			get { return m_length; }
		}
	}

	public sealed class Animator : Behaviour
	{
		public void SetTrigger(string name)
		{
		}

		public void ResetTrigger(string name)
		{
		}

		public void SetBool(string name, bool value)
		{
		}

		public void SetInteger(string name, int value)
		{
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}
	}

	// Stand-in for Unity's legacy UnityEngine.Animation component: the game only holds references.
	public sealed class Animation : Behaviour
	{
	}
}
