/*
 * Plays a looped idle sound and main particle emission for a knife while swipes arrive, and turns
 * both off on game over, mode switch or disable. It follows the same pattern as the saw handler,
 * without an animator or thrust particles, and its subscribed thrust handler does nothing.
 */
using UnityEngine;

public class DestinyControl : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particlesMainSystem;

    private ParticleSystem.EmissionModule particlesMainEmission;

    private GameManager gameManager;
    /// <summary>
    /// Loop handle from SoundManager.PlayLooped; null means there is nothing to stop.
    /// </summary>
    private int? soundLink = null;

    bool run;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

        particlesMainEmission = particlesMainSystem.emission;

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
        ResetKnife();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetKnife();
    }

    private void ResetKnife()
    {
        run = false;
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }
        soundLink = null;

        particlesMainEmission.enabled = false;
    }

    private void OnKnifeSwiped(ref float value)
    {
        // The loop starts only on the first swipe of a run with sound enabled, while particles
        // turn on for every swipe.
        if (gameManager.playerDataU1.sound && !run)
        {
            soundLink = SoundManager.PlayLooped("destinyIdle");
            run = true;
        }
        particlesMainEmission.enabled = true;
    }

    private void OnSwitchMode(bool next)
    {
        ResetKnife();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
    }
}
