/*
 * Asset of clip entries that SoundManager loads from Resources. Lookup is by a cached hash of each
 * key, so Save must run after edits to recompute hashes; OnValidate only flags the change.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "SoundListData", menuName = "SoundListData", order = 2)]
public class SoundList : ScriptableObject
{
    [System.Serializable]
    public class Clip
    {
        public string name;
        public string key;
        [HideInInspector]
        public int hash;
        [SerializeField]
        public SoundOptions options;
        public AudioClip[] variants;
        [Range(0,1)]
        public float volumeScale = 1f;
    }

    [HideInInspector]
    public bool changed;
    public List<Clip> clips;

    public Clip GetClip(int hash)
    {
        Clip result = null;

        // Linear scan: with duplicate keys the first entry in list order wins, and an unknown hash
        // gives null.
        foreach (var clip in clips)
        {
            if (clip.hash == hash)
            {
                result = clip;
                break;
            }
        }

        return result;
    }

    public void Save()
    {
        CalcHash();
        Sort();
    }

    private void CalcHash()
    {
        foreach (var clip in clips)
        {
            // Every key must be non-null, and this hash must match name.GetHashCode() in
            // SoundManager for lookups to succeed.
            clip.hash = clip.key.GetHashCode();
        }
    }

    private void Sort()
    {
        clips.Sort((x,y) => string.CompareOrdinal(x.name,y.name));
    }

    private void OnValidate()
    {
        changed = true;
    }
}
