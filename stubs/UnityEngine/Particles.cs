// Stand-in for Unity's particle systems: emitting state only.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_Playing;
		public float startDelay;
		public bool enableEmission = true;
		public bool loop = true;
		public float duration = 1f;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = true; }

		public void Play(bool withChildren)
		{
			m_Playing = true;
			if (!withChildren) return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = true;
		}

		public void Stop() { m_Playing = false; }

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (!withChildren) return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = false;
		}

		public void Emit(int count) { }

		public void Clear() { }

		public struct MainModule
		{
			internal ParticleSystem m_System;
			public float duration { get { return m_System.duration; } }
		}

		public MainModule main { get { return new MainModule { m_System = this }; } }
	}

	public class ParticleEmitter : Component
	{
		public bool emit;

		public void ClearParticles() { }

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }
	}
}
