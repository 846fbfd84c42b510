using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the music and every sound effect on AudioSources it adds to its own object: one music
/// source, a few ring sources used in turn, idle one-shot sources that are reused, and looping
/// sources handed to the callers, which keep them until CleanAllSources. Volumes come from the
/// options sliders (KeychainPrefs SOUND_PARAM / MUSIC_PARAM) times volumeScalingFactor.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public enum SoundType
	{
		GameSounds,
		Music,
		VO,
		GUISounds,
		Environment
	}

	public const string SOUND_PARAM = "SoundVolume";
	public const string MUSIC_PARAM = "MusicVolume";
	private const int RING_SOURCE_COUNT = 4;

	private static SoundManager s_Instance = null;

	public static SoundManager GetInstance {
		get { return s_Instance; }
	}

	/// <summary>
	/// Slider values (0..1) are multiplied by this to give the volumes applied.
	/// </summary>
	public float volumeScalingFactor = 1f;
	public List<AudioSource> ringAudioSources = new List<AudioSource>();

	private float soundVol;
	private float musicVol;
	private bool gameSoundMuted = false;
	private int nextRingSource = 0;
	private AudioSource musicSource;
	private List<AudioSource> effectSources = new List<AudioSource>();
	private List<AudioSource> loopSources = new List<AudioSource>();
	private Dictionary<AudioSource, SoundType> sourceTypes = new Dictionary<AudioSource, SoundType>();

	void Awake()
	{
		s_Instance = this;
		soundVol = KeychainPrefs.GetFloat(SOUND_PARAM, 1f) * volumeScalingFactor;
		musicVol = KeychainPrefs.GetFloat(MUSIC_PARAM, 1f) * volumeScalingFactor;
		UtilScript.Log("SoundManager: sound volume " + soundVol + ", music volume " + musicVol);
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		for (int i = 0; i < RING_SOURCE_COUNT; i++)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			sourceTypes[source] = SoundType.GameSounds;
			ringAudioSources.Add(source);
		}
	}

	public float GetSoundVol() { return soundVol; }
	public float GetMusicVol() { return musicVol; }
	public float GetGuiSoundVol() { return soundVol; }
	public bool GetMusicOn() { return musicVol > 0f; }

	public void SetSoundVol(float vol)
	{
		soundVol = vol;
		UtilScript.Log("SoundManager: sound volume " + vol);
	}

	public void SetMusicVol(float vol)
	{
		musicVol = vol;
		musicSource.volume = vol;
		UtilScript.Log("SoundManager: music volume " + vol);
	}

	/// <summary>
	/// The factor a sound of this type currently plays at: game sounds, voices and ambience are
	/// silent while muted (GUI sounds and music never are).
	/// </summary>
	public float GetVolumeByType(SoundType type)
	{
		return IsMuted(type) ? 0f : 1f;
	}

	private bool IsMuted(SoundType type)
	{
		return gameSoundMuted && type != SoundType.GUISounds && type != SoundType.Music;
	}

	public void MuteGameSound()
	{
		gameSoundMuted = true;
		ApplyMute();
	}

	public void UnmuteGameSound()
	{
		gameSoundMuted = false;
		ApplyMute();
	}

	private void ApplyMute()
	{
		foreach (KeyValuePair<AudioSource, SoundType> pair in sourceTypes)
		{
			pair.Key.mute = IsMuted(pair.Value);
		}
	}

	private void Setup(AudioSource source, AudioClip clip, float vol, SoundType type, float pitch, bool loop)
	{
		source.clip = clip;
		source.volume = vol;
		source.pitch = pitch;
		source.loop = loop;
		source.mute = IsMuted(type);
		sourceTypes[source] = type;
	}

	private float VolumeFor(SoundType type)
	{
		return type == SoundType.Music ? musicVol : soundVol;
	}

	private AudioClip LoadClip(string path)
	{
		return Resources.Load(path, typeof(AudioClip)) as AudioClip;
	}

	public void PlaySoundNoSource(AudioClip clip, float vol, SoundType type = SoundType.GameSounds, float pitch = 1f, float delay = 0f)
	{
		AudioSource source = null;
		foreach (AudioSource effect in effectSources)
		{
			if (!effect.isPlaying)
			{
				source = effect;
				break;
			}
		}
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			effectSources.Add(source);
		}
		Setup(source, clip, vol, type, pitch, false);
		if (delay > 0f)
			StartCoroutine(PlayAfter(source, delay));
		else
			source.Play();
	}

	private IEnumerator PlayAfter(AudioSource source, float delay)
	{
		yield return new WaitForSeconds(delay);
		source.Play();
	}

	public void PlaySoundFromResources(string path, SoundType type)
	{
		PlaySoundNoSource(LoadClip(path), VolumeFor(type), type);
	}

	/// <summary>
	/// With asMusic the clip becomes the music track (and the music source is returned); otherwise
	/// it loops on a new source of its own.
	/// </summary>
	public AudioSource PlaySoundLoopingNoSource(AudioClip clip, SoundType type, bool asMusic)
	{
		if (asMusic)
		{
			PlayMusicLoop(clip);
			return musicSource;
		}
		return PlaySoundLoopingNoSource(clip, VolumeFor(type), type);
	}

	public AudioSource PlaySoundLoopingNoSource(AudioClip clip, float vol, SoundType type)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		loopSources.Add(source);
		Setup(source, clip, vol, type, 1f, true);
		source.Play();
		return source;
	}

	public AudioSource PlayLoopingSoundFromResources(string path, SoundType type)
	{
		return PlaySoundLoopingNoSource(LoadClip(path), type, false);
	}

	/// <summary>
	/// Consecutive rings use the ring sources in turn so quick pickups overlap; their clip is set by
	/// the player (regular or uber bolt sound).
	/// </summary>
	public void PlayRingSound(float pitch)
	{
		AudioSource source = ringAudioSources[nextRingSource];
		nextRingSource = (nextRingSource + 1) % ringAudioSources.Count;
		source.pitch = pitch;
		source.volume = soundVol;
		source.Play();
	}

	public bool IsPlaying(AudioClip clip)
	{
		foreach (AudioSource source in sourceTypes.Keys)
		{
			if (source.isPlaying && source.clip == clip)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A track already playing is left running, so returning to the menu does not restart it.
	/// </summary>
	public void PlayMusicLoop(AudioClip clip)
	{
		if (musicSource.clip == clip && musicSource.isPlaying)
			return;
		musicSource.clip = clip;
		musicSource.volume = musicVol;
		musicSource.loop = true;
		musicSource.Play();
	}

	public void PlayMusicLoopFromResource(string path)
	{
		PlayMusicLoop(LoadClip(path));
	}

	public void StopMusic()
	{
		musicSource.Stop();
	}

	public void PauseMusic()
	{
		musicSource.Pause();
	}

	/// <summary>
	/// Plays the current track again from its start as a loop, whatever state it was left in
	/// (the tutorial respawn uses it).
	/// </summary>
	public void SkipToMusicLoop()
	{
		musicSource.loop = true;
		musicSource.Play();
	}

	/// <summary>
	/// Ends the sounds of a run: looping sources are stopped and destroyed (callers holding one see it
	/// gone and ask for a new one) and one-shots are stopped, except GUI sounds such as the button
	/// click that leads here. Music and ring sources stay.
	/// </summary>
	public void CleanAllSources()
	{
		foreach (AudioSource source in loopSources)
		{
			sourceTypes.Remove(source);
			source.Stop();
			Destroy(source);
		}
		loopSources.Clear();
		foreach (AudioSource source in effectSources)
		{
			if (sourceTypes[source] != SoundType.GUISounds)
				source.Stop();
		}
	}
}
