/*
 * Pool of AudioSources that switches a source's GameObject on when it is handed out and clears its
 * playback settings before taking it back, so every Get starts from the same defaults.
 */
using UnityEngine;

public class AudioSourcePool : Pool<AudioSource>
{
    public AudioSourcePool(int audioSourceCount) : base(audioSourceCount)
    {
    }

    public override AudioSource Get()
    {
        var audioSource = base.Get();

        // An empty pool yields null, which is passed through without touching any GameObject.
        if (audioSource == null)
        {
            return null;
        }

        audioSource.gameObject.SetActive(true);

        return audioSource;
    }

    public override void Put(AudioSource audioSource)
    {
        audioSource.Stop();
        audioSource.clip = null;
        audioSource.outputAudioMixerGroup = null;
        audioSource.volume = 1.0f;
        audioSource.pitch = 1.0f;
        audioSource.loop = false;
        audioSource.gameObject.SetActive(false);

        base.Put(audioSource);
    }
}
