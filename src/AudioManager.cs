/*
 * Plays sounds through a fixed pool of AudioSource objects routed to groups of a global mixer.
 * Initialise must run after Awake and once the profile is available: it builds the pool, indexes
 * mixer groups by name hash and mutes music or effects according to the profile. Clips come from
 * named groups loaded with LoadClipGroup and are looked up by clip-name hash across every loaded
 * group. One-shot plays hand their source back to the pool through AutoRelease once it stops.
 * Looping sources return only through StopLoopingAudio or a direct ReleaseSound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
	public static AudioManager Instance { get; set; }
	public AudioSourcePool AudioSources { get; set; }
	public Transform AudioSourceParent { get; set; }

	/// <summary>
	/// Keyed by mixer group name hash; GetAudioSource reads this with the indexer, so an unknown
	/// group name throws instead of returning null.
	/// </summary>
	private Dictionary<int, AudioMixerGroup> mixerGroups;

	private AudioMixer audioMixer;
	/// <summary>
	/// The outer key is the clip group name hash and the inner key is the clip name hash.
	/// </summary>
	public Dictionary<int, Dictionary<int, AudioClip>> Clips { get; set; }

	public static AudioSource RandomVolumePitch(AudioSource audioSource)
	{
		if (audioSource == null)
		{
			return null;
		}

		audioSource.volume = Random.Range(0.9f, 1f);
		audioSource.pitch = Random.Range(0.95f, 1.05f);

		return audioSource;
	}

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);

		Clips = new Dictionary<int, Dictionary<int, AudioClip>>();
	}

	public void Initialise(int audioSourceCount)
	{
		AudioSources = new AudioSourcePool(audioSourceCount);

		GameObject parentObject = new GameObject("AudioSourceParent");
		Transform parentTransform = parentObject.transform;
		parentTransform.SetParent(transform);

		AudioSourceParent = parentTransform;

		for (int i = 0; i < audioSourceCount; ++i)
		{
			GameObject audioSourceGameObject = new GameObject("AudioSource");
			AudioSource audioSource = audioSourceGameObject.AddComponent<AudioSource>();

			Transform audioSourceTransform = audioSourceGameObject.transform;
			audioSourceTransform.SetParent(AudioSourceParent);

			AudioSources.Put(audioSource);
		}

		audioMixer = Resources.Load<AudioMixer>("Audio/Global");
		var groups = Resources.LoadAll<AudioMixerGroup>("Audio/Global");
		int groupsCount = groups.Length;

		mixerGroups = new Dictionary<int, AudioMixerGroup>(groupsCount);

		for (int i = 0; i < groupsCount; ++i)
		{
			var group = groups[i];
			mixerGroups[group.name.ToHash()] = group;
		}

		var musicOn = ProfileManager.Instance.Profile.MusicEnabled;
		var sfxOn = ProfileManager.Instance.Profile.SFXEnabled;

		// -80 dB is the mixer's floor, so setting it on the exposed parameter silences that
		// channel.
		if (!musicOn)
			MusicVolume(-80f);

		if (!sfxOn)
			SFXVolume(-80f);
	}

	public void LoadClipGroup(string name)
	{
		var resources = Resources.LoadAll<AudioClip>("Audio/ClipGroups/" + name);
		int count = resources.Length;
		var clipGroup = new Dictionary<int, AudioClip>(count);

		for (int i = 0; i < count; i++)
		{
			var clip = resources[i];
			clip.LoadAudioData();
			clipGroup[clip.name.ToHash()] = clip;
		}

		// Loading a group again replaces it. If two groups hold clips with the same name, FindClip
		// returns whichever one it reaches first.
		Clips[name.ToHash()] = clipGroup;
	}

	private AudioClip FindClip(string clipName)
	{
		int clipNameHash = clipName.ToHash();

		// This is a linear scan over all groups, because the outer dictionary is keyed by group
		// rather than by clip.
		foreach (var clipGroup in Clips)
		{
			foreach (var clip in clipGroup.Value)
			{
				if (clip.Key == clipNameHash)
					return clip.Value;
			}
		}

		return null;
	}

	public AudioSource PlaySound(string name, string mixerGroup = "SFX")
	{
		AudioSource audioSource = GetAudioSource(name, mixerGroup);

		if (audioSource == null)
			return null;

		// Volume is set on every play because a pooled source keeps the settings from its last
		// use.
		audioSource.volume = 0.8f;
		audioSource.Play();
		StartCoroutine(AutoRelease(audioSource));

		return audioSource;
	}

	private AudioClip GetAudioClip(string name)
	{
		AudioClip clip = FindClip(name);

		if (clip == null)
		{
			Debug.LogError(string.Format("Clip: {0} not loaded", name));
			return null;
		}

		return clip;
	}

	public AudioSource GetAudioSource(string name, string mixerGroup = "SFX")
	{
		var clip = GetAudioClip(name);
		var group = mixerGroups[mixerGroup.ToHash()];

		var audioSource = AudioSources.Get();

		if (audioSource == null)
		{
			Debug.LogError(string.Format("No audio sources left in the pool!"));
			return null;
		}

		audioSource.clip = clip;
		audioSource.outputAudioMixerGroup = group;

		return audioSource;
	}

	public AudioSource PlaySoundLooping(string name, string mixerGroup = "SFX")
	{
		var audioSource = GetAudioSource(name, mixerGroup);

		if (audioSource == null)
		{
			return null;
		}

		audioSource.loop = true;
		audioSource.Play();

		return audioSource;
	}

	public AudioSource PlaySoundRandom(string name, int randMax)
	{
		// The integer Range excludes its upper bound, so randMax + 1 picks from 1 to randMax. With
		// "hit" and 3, the clip played is hit1, hit2 or hit3.
		var r = Mathf.FloorToInt(UnityEngine.Random.Range(1, randMax + 1));
		name += r;
		return PlaySound(name);
	}

	public AudioSource GetSoundRandom(string name, int randMax)
	{
		var r = Mathf.FloorToInt(UnityEngine.Random.Range(1, randMax + 1));
		name += r;
		return GetAudioSource(name);
	}

	public AudioSource PlaySoundRandomRandomPitchVolume(string name, int randMax)
	{
		// RandomVolumePitch passes null through, so an empty pool also ends here with null.
		AudioSource audioSource = RandomVolumePitch(GetSoundRandom(name, randMax));

		if (audioSource == null)
		{
			return null;
		}

		audioSource.Play();
		StartCoroutine(AutoRelease(audioSource));

		return audioSource;
	}

	public void AudioAdjustVolume(AudioSource audioSource, float volume)
	{
		if (audioSource != null)
		{
			audioSource.volume = volume;
		}
	}

	public void AudioAdjustPitchRandom(AudioSource audioSource, float rand)
	{
		if (audioSource != null)
		{
			audioSource.pitch *= rand;
		}
	}

	public void StopLoopingAudio(AudioSource audioSource)
	{
		if (audioSource != null)
		{
			audioSource.loop = false;
			// Clearing loop lets the clip finish its current pass, after which AutoRelease returns
			// the source to the pool.
			StartCoroutine(AutoRelease(audioSource));
		}
	}

	private IEnumerator AutoRelease(AudioSource audioSource)
	{
		// This polls once per frame. A source that is already stopped is released at once, without
		// yielding.
		while (audioSource.isPlaying)
			yield return null;

		ReleaseSound(audioSource);
	}

	public void ReleaseSound(AudioSource audioSource)
	{
		if (audioSource == null)
		{
			return;
		}

		// The pool does not check for duplicates, so releasing the same source twice puts it in
		// the pool twice.
		AudioSources.Put(audioSource);
	}

	public void MusicVolume(float v)
	{
		audioMixer.SetFloat("MusicEnable", v);
	}

	public void SFXVolume(float v)
	{
		audioMixer.SetFloat("SFXEnable", v);
	}
}
