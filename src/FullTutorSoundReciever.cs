/*
 * Plays the sounds of the full tutorial. Enabling the object turns the main theme off through
 * SoundController, and the onFullTutorFinished event turns it back on. The public methods other
 * than Theme each play one named tutorial clip through SoundManager.
 */
using UnityEngine;
using UnityEngine.Audio;

public class FullTutorSoundReciever : MonoBehaviour
{
    private SoundController sc;

    private int? themeLink;

    private void Awake()
    {
        sc = FindObjectOfType<SoundController>();
        // Subscribed once in Awake and removed in OnDestroy.
        EventManager.onFullTutorFinished += StartMainTheme;
    }

    private void OnDestroy()
    {
        EventManager.onFullTutorFinished -= StartMainTheme;
    }

    private void OnEnable()
    {
        StopMainTheme();
    }

    private void StopMainTheme()
    {
        sc.PlayMainTheme(false, false);
    }

    private void StartMainTheme()
    {
        SoundManager.Stop(themeLink, true);
        sc.PlayMainTheme(true, true);
    }

    public void Begin()
    {
        SoundManager.Play("tutorBegin");
    }

    public void Cloud()
    {
        SoundManager.Play("tutorCloud");
    }

    public void Coins()
    {
        SoundManager.Play("tutorCoins");
    }

    public void Knife()
    {
        SoundManager.Play("tutorKnife");
    }

    public void Pencil()
    {
        SoundManager.Play("tutorPencil");
    }

    public void Slide()
    {
        SoundManager.Play("tutorSlide");
    }

    public void Target()
    {
        SoundManager.Play("tutorTarget");
    }

    public void Theme()
    {
    }
}
