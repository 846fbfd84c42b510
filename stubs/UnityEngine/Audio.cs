// Stand-in for Unity's audio: clips with a length and sources that are "playing" for that long; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		float m_StartTime = -1f, m_PausedAt = -1f;

		public bool isPlaying
		{
			get
			{
				if (m_StartTime < 0f || m_PausedAt >= 0f || clip == null) return false;
				return loop || Time.realtimeSinceStartup - m_StartTime < clip.length;
			}
		}

		/// <summary>
		/// Seconds since Play, still counting while paused or looping; in Unity, time is the
		/// position within the clip.
		/// </summary>
		public float time
		{
			get { return m_StartTime < 0f ? 0f : Time.realtimeSinceStartup - m_StartTime; }
		}

		public void Play()
		{
			m_StartTime = Time.realtimeSinceStartup;
			m_PausedAt = -1f;
		}

		public void Stop()
		{
			m_StartTime = -1f;
			m_PausedAt = -1f;
		}

		public void Pause()
		{
			if (isPlaying) m_PausedAt = Time.realtimeSinceStartup;
		}

		public void UnPause()
		{
			if (m_PausedAt < 0f) return;
			m_StartTime += Time.realtimeSinceStartup - m_PausedAt;
			m_PausedAt = -1f;
		}
	}
}
