/*
 * Wraps one pooled AudioSource for looped playback: ready marks it free, Play marks it busy and
 * Stop frees it, which is how SoundManager's pool picks a source.
 */
using UnityEngine;

class SoundEntity
{
    private bool ready = true;
    private AudioSource audioSource;

    public float Volume
    {
        get
        {
            return audioSource.volume;
        }
        set
        {
            audioSource.volume = value;
        }
    }

    public void SetSource(AudioSource source)
    {
        audioSource = source;
        // Linear rolloff keeps full volume within 15 units and fades out by 20; it only applies
        // when Play gets a position.
        audioSource.maxDistance = 20;
        audioSource.minDistance = 15;  
        audioSource.rolloffMode = AudioRolloffMode.Linear;  
    }

    public bool IsReady()
    {
        return ready;
    }

    public void Play(AudioClip clip, float volume, Vector3? pos)
    {
        if (pos.HasValue)
        {
            audioSource.transform.position = pos.Value;
            audioSource.spatialBlend = 1;
        }
        else
        {
            audioSource.spatialBlend = 0;
        }

        // Every play loops until Stop, since only SoundManager.PlayLooped uses entities.
        audioSource.loop = true;
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();                

        ready = false;
    }

    public void Stop()
    {
        ready = true;
        // The null check lets Stop run on an entity whose source was never set.
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
}
