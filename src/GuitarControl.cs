/*
 * Starts a guitar theme through SoundController and fires the animator's action trigger on the
 * first swipe of a run, but only when music is enabled. Game over, mode switch and disable stop
 * the theme and fire the reset trigger. Its subscribed thrust handler is empty.
 */
using UnityEngine;

public class GuitarControl : MonoBehaviour
{
    Animator animator;
    GameManager gameManager;
    SoundController soundController;

    bool run;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        soundController = FindObjectOfType<SoundController>();

        animator = GetComponent<Animator>();

        run = false;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
    }

    private void OnDisable()
    {
        ResetGuitar();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetGuitar();
    }

    private void ResetGuitar()
    {
        run = false;
        soundController.PlayGuitarTheme(false);
        // The reset trigger is set only when the animator is initialized; otherwise only the theme
        // is stopped.
        if (animator.isInitialized)
        {
            animator.SetTrigger("reset");
        }
    }

    private void OnKnifeSwiped(ref float value)
    {
        // Gated on the music setting rather than sound. With music off, run stays false, and
        // neither the theme nor the action trigger fires.
        if (gameManager.playerDataU1.music && !run)
        {
            soundController.PlayGuitarTheme(true);
            run = true;
            animator.SetTrigger("action");
        }
    }

    private void OnSwitchMode(bool next)
    {
        ResetGuitar();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
    }

}
