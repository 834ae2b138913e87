/*
 * Runs volume fade coroutines for SoundManager; a stop fade ends by stopping the entity, which
 * stays busy in the pool until then.
 */
using UnityEngine;
using System.Collections;

class SoundManagerHelper : MonoBehaviour
{
    /// <summary>
    /// The Lerp runs from 0 up to cur, the reverse of the stop fade.
    /// </summary>
    public void PlayFade(SoundEntity se, float fadeTime = 1)
    {
        float cur = se.Volume;
        float silentVolume = 0;
        StartCoroutine(Fade(se, silentVolume, cur, fadeTime));
    }

    public void StopFade(SoundEntity se ,float fadeTime = 1)
    {
        float target = 0;
        float cur = se.Volume;
        StartCoroutine(Fade(se, cur, target, fadeTime, true));
    }

    IEnumerator Fade(SoundEntity se, float startVolume, float targetVolume, float fadeTime, bool stop = false)
    {
        float startTime = Time.time;
        while (Time.time - startTime <= fadeTime)
        {
            // Volume is set once per frame; with fadeTime 1 and a stop fade from 0.8, it is 0.4
            // after 0.5 s.
            se.Volume = Mathf.Lerp(startVolume, targetVolume, (Time.time - startTime) / fadeTime);
            yield return null;
        }

        if (stop)
        {
            se.Stop();
        }
    }
}
