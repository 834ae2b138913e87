/*
 * Plays named sounds from the SoundList asset. One-shots go through a reserved AudioSource or a
 * temporary positional one, while looped sounds take a free pooled SoundEntity and return an
 * integer link for stopping them later. Init must run before any other call.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundOptions
{
    /// <summary>
    /// Minimum seconds between plays in random mode; earlier calls get no clip.
    /// </summary>
    public float trottle;
    /// <summary>
    /// Sequential mode only: a gap longer than this restarts the variant sequence at zero.
    /// </summary>
    public float delay;

    /// <summary>
    /// Runtime-only state, not serialized, so it starts at zero when the asset loads.
    /// </summary>
    [System.NonSerialized]
    public float lastPlay;
    [System.NonSerialized]
    public int lastIndex;
    public bool random = true;
}

public static class SoundManager
{
    private static SoundEntity[] sourceList;
    private static Dictionary<int, SoundEntity> sourceLinks;
    private static int link;
    
    private static SoundList list;
    private static AudioSource reservedSource;
    private static SoundManagerHelper helper;

    /// <summary>
    /// Gates one-shot Play only; PlayLooped ignores it.
    /// </summary>
    private static bool sound;

    public static bool Sound
    {
        set
        {
            sound = value;
        }
    } 
    
    private static SoundEntity GetSoundEntity()
    {
        SoundEntity result = null;
        for (int count = sourceList.Length, j = 0; j < count; j++)
        {
            // Takes the first free entity; with all busy it warns and returns null, which
            // PlayLooped passes on as a null link.
            if (sourceList[j].IsReady())
            {
                result = sourceList[j];
                break;
            }
        }

        if (result == null)
        {
            Debug.LogWarning("No free AudioSource!");
        }

        return result;
    }

    public static void Init(int length)
    {
        sourceList = new SoundEntity[length];
        sourceLinks = new Dictionary<int, SoundEntity>();
        GameObject root = new GameObject("SoundManagerContainer");
        reservedSource = root.AddComponent<AudioSource>();
        list = Resources.Load("SoundData/SoundListData") as SoundList;
        for (int i = 0; i < length; i++)
        {
            GameObject go = new GameObject(i.ToString());
            go.transform.SetParent(root.transform,false);
            AudioSource audioSource = go.AddComponent<AudioSource>();
            sourceList[i] = new SoundEntity();
            sourceList[i].SetSource(audioSource);
        }

        // A repeated Init reuses the existing helper and stops its fades instead of adding a
        // second one.
        if (helper != null)
        {
            helper.StopAllCoroutines();
        }
        else
        {
            helper = root.AddComponent<SoundManagerHelper>();
        }
    }
    
    public static void Play(string name, Vector3? pos = null)
    {
        if (!sound) return;

        float volume = 0;
        AudioClip clip = PrepareAudioClip(name, ref volume);
        if (clip == null) return;

        if (pos.HasValue)
        {
            AudioSource.PlayClipAtPoint(clip,pos.Value,volume);
        }
        else
        {
            reservedSource.PlayOneShot(clip, volume);
        }
    }

    public static int? PlayLooped(string name, Vector3? pos = null, bool needFade = false)
    {
        float volume = 0;
        AudioClip clip = PrepareAudioClip(name, ref volume);
        if (clip == null) return null;

        SoundEntity se = GetSoundEntity();
        if (se == null) return null;

        se.Play(clip,volume,pos);
        link++;
        sourceLinks.Add(link,se);

        if (needFade)
        {
            helper.PlayFade(se);
        }

        return link;
    }

    public static void Stop(int? link, bool needFade = false)
    {
        if (link == null) return;
        
        // The link must come from PlayLooped; an unknown value throws from the dictionary indexer.
        SoundEntity se = sourceLinks[link.Value];
        if (needFade)
        {
            helper.StopFade(se);
        }
        else
        {
            se.Stop();
        }
    }

    private static AudioClip PrepareAudioClip(string name, ref float volume)
    {
        AudioClip selectedClip;
        if (string.IsNullOrEmpty(name)) return null;

        // The lookup hashes the argument, which must therefore be a clip's key, not its display
        // name.
        var hash = name.GetHashCode();
        var clip = list.GetClip(hash);

        if (clip == null)
        {
            Debug.LogWarning("AudioClip is null");
            return null;
        }

        volume = clip.volumeScale;

        if (clip.options.random)
        {
            // Returns before lastPlay updates, so throttled calls do not extend the wait.
            if (Time.time - clip.options.lastPlay < clip.options.trottle) return null;
            selectedClip = clip.variants[Random.Range(0, clip.variants.Length)];
        }
        else
        {
            // Three variants, delay 0.5: plays at 0, 0.2 and 0.4 s give 0, 1, 2; at 0.6 s
            // lastIndex 3 wraps to 0; after a 1 s pause the delay also resets to 0.
            if (clip.options.lastIndex >= clip.variants.Length ||
                Time.time - clip.options.lastPlay > clip.options.delay)
            {
                clip.options.lastIndex = 0;
            }

            selectedClip = clip.variants[clip.options.lastIndex];
            clip.options.lastIndex++;
        }

        clip.options.lastPlay = Time.time;
        return selectedClip;
    }
}
