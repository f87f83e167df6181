// Stands in for Unity (AudioSource, AudioClip, AudioListener). No sound is played; each holds what is set.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private AudioClip() { }
		public float length { get; set; }
		public bool LoadAudioData() { return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		private bool m_Started, m_Paused;
		private float m_EndTime, m_PausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		// Nothing is heard, but a clip counts as playing for its length (always when looping).
		public bool isPlaying { get { return m_Started && !m_Paused && (loop || Time.time < m_EndTime); } }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			m_Started = true; m_Paused = false;
			m_EndTime = Time.time + delay + (clip != null ? clip.length : 0f);
		}
		public void Pause() { if (m_Paused) return; m_Paused = true; m_PausedAt = Time.time; }
		public void UnPause() { if (!m_Paused) return; m_Paused = false; m_EndTime += Time.time - m_PausedAt; }
	}

	public sealed class AudioListener : Behaviour { }
}
