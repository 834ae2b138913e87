/*
 * Drives a toucan's animation, looped cry and particle trail from knife events. A swipe makes it
 * fly, and a thrust or target hit plays its hit animation and stops the cry and particles. Game
 * over, a mode switch or disabling resets it. The run flag keeps the cry from being started more
 * than once until the next reset.
 */
using UnityEngine;

public class TucanControl : MonoBehaviour
{
    [SerializeField] private ParticleSystem particlesMainSystem;
    private ParticleSystem.EmissionModule particlesMainEmission;
    private Animator animator;
    private GameManager gameManager;
    /// <summary>
    /// Handle returned by SoundManager.PlayLooped, kept so that loop can be stopped; it is null
    /// when no loop is held.
    /// </summary>
    private int? soundLink;
    private bool run;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        animator = GetComponent<Animator>();
        particlesMainEmission = particlesMainSystem.emission;
        run = false;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    private void OnDisable()
    {
        ResetTucan();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetTucan();
    }

    private void ResetTucan()
    {
        run = false;
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }

        soundLink = null;
        // Skips the trigger when the Animator isn't initialized, which can be the case when
        // OnDisable runs.
        if (animator.isInitialized)
        {
            animator.SetTrigger("reset");
        }

        particlesMainEmission.enabled = false;
    }

    private void OnKnifeSwiped(ref float value)
    {
        // run is cleared only by ResetTucan, so after a thrust the next swipe flies silently until
        // a game over or mode switch. With sound off, run stays false.
        if (gameManager.playerDataU1.sound && !run)
        {
            soundLink = SoundManager.PlayLooped("tukanCry");
            run = true;
        }

        animator.SetTrigger("fly");
        particlesMainEmission.enabled = true;
    }

    private void OnSwitchMode(bool next)
    {
        ResetTucan();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        Thrust();
    }

    private void OnKnifeTarget(ref int points)
    {
        Thrust();
    }

    private void Thrust()
    {
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }

        soundLink = null;
        animator.SetTrigger("hit");
        particlesMainEmission.enabled = false;
    }
}
