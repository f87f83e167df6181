using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sound effects. Sounds are named by their Resources path and cached once
/// loaded. Each sound plays on an idle AudioSource of the GameContext object, a new one being added
/// when all are busy. The music volume is kept for the music players; the effects volume applies to
/// every source, playing ones included.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
	private static GameAudioManager s_pInstance = null;

	private Dictionary<string, AudioClip> m_kAudioClips = new Dictionary<string, AudioClip>();
	private List<AudioSource> m_kSources = new List<AudioSource>();
	private float m_fGlobalMusicVolume = 1f;
	private float m_fGlobalSfxVolume = 1f;

	public static GameAudioManager SharedInstance
	{
		get
		{
			if (s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<GameAudioManager>();
			}
			return s_pInstance;
		}
	}

	public float globalMusicVolume
	{
		get { return m_fGlobalMusicVolume; }
		set { m_fGlobalMusicVolume = Mathf.Clamp01(value); }
	}

	public float globalSfxVolume
	{
		get { return m_fGlobalSfxVolume; }
		set
		{
			m_fGlobalSfxVolume = Mathf.Clamp01(value);
			for (int i = 0; i < m_kSources.Count; ++i)
			{
				m_kSources[i].volume = m_fGlobalSfxVolume;
			}
		}
	}

	/// <summary>
	/// Loads and caches the clip; a path with no clip is left out.
	/// </summary>
	public void AddAudioClip(string strPath)
	{
		if (!m_kAudioClips.ContainsKey(strPath))
		{
			AudioClip kClip = Resources.Load<AudioClip>(strPath);
			if (kClip != null)
			{
				m_kAudioClips.Add(strPath, kClip);
			}
		}
	}

	public AudioClip GetAudioClip(string strPath)
	{
		AddAudioClip(strPath);
		AudioClip kClip;
		m_kAudioClips.TryGetValue(strPath, out kClip);
		return kClip;
	}

	/// <summary>
	/// Drops the cached clip, so the next use loads it again.
	/// </summary>
	public void RemoveAudioClip(string strPath)
	{
		m_kAudioClips.Remove(strPath);
	}

	/// <summary>
	/// Plays the sound after fDelay seconds; a name with no clip plays nothing.
	/// </summary>
	public void PlaySound(string strPath, bool bLoop, float fDelay = 0f)
	{
		AudioClip kClip = GetAudioClip(strPath);
		if (kClip == null)
		{
			return;
		}
		AudioSource kSource = m_kSources.Find(s => s != null && !s.isPlaying);
		if (kSource == null)
		{
			kSource = gameObject.AddComponent<AudioSource>();
			m_kSources.Add(kSource);
		}
		kSource.clip = kClip;
		kSource.loop = bLoop;
		kSource.volume = m_fGlobalSfxVolume;
		kSource.PlayDelayed(fDelay);
	}
}
