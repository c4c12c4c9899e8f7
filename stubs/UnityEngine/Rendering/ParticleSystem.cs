// Stand-in for Unity's UnityEngine.ParticleSystem: plays and stops as a plain state (with its child
// systems, as Unity does by default); nothing is simulated, so no particle is ever alive.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public float remainingLifetime { get; set; }
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public int maxParticles
			{
				get { return m_system.m_maxParticles; }
				set { m_system.m_maxParticles = value; }
			}
		}

		// Nothing is simulated, so the collision planes are taken and not used.
		public struct CollisionModule
		{
			public void SetPlane(int index, Transform transform)
			{
			}
		}

		private int m_maxParticles = 1000;
		private bool m_isPlaying;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public CollisionModule collision
		{
			get { return new CollisionModule(); }
		}

		public bool isPlaying
		{
			get { return m_isPlaying; }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.m_isPlaying = true;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.m_isPlaying = false;
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		// Copies the live particles into the array and returns their count: none are alive.
		public int GetParticles(Particle[] particles)
		{
			return 0;
		}

		public void SetParticles(Particle[] particles, int size)
		{
		}
	}
}
