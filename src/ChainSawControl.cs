/*
 * Drives a saw's looped idle sound, its main and thrust particle emission and its animator from
 * global EventManager events. A swipe starts the sound loop at most once per run, turns on main
 * emission and the animator, and turns off thrust emission. A thrust then turns thrust emission
 * back on. Game over, mode switch and disabling all go through ResetSaw, which stops the loop and
 * turns every effect off.
 */
using UnityEngine;

public class ChainSawControl : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particlesMainSystem;
    [SerializeField]
    private ParticleSystem particlesThrustSystem;

    /// <summary>
    /// Cached in Awake from the serialized systems; setting enabled on these modules switches
    /// emission on the underlying particle systems.
    /// </summary>
    private ParticleSystem.EmissionModule particlesMainEmission;
    private ParticleSystem.EmissionModule particlesThrustEmission;

    private Animator animator;
    private GameManager gameManager;
    /// <summary>
    /// Handle returned by SoundManager.PlayLooped, kept so the loop can be stopped; null means no
    /// loop is playing.
    /// </summary>
    private int? soundLink = null;

    /// <summary>
    /// run is set only when sound is on, so while sound is off every swipe repeats the check.
    /// </summary>
    bool run;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

        animator = GetComponent<Animator>();

        particlesMainEmission = particlesMainSystem.emission;
        particlesThrustEmission = particlesThrustSystem.emission;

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
        ResetSaw();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetSaw();
    }

    private void ResetSaw()
    {
        run = false;
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }
        soundLink = null;
        particlesMainEmission.enabled = false;
        particlesThrustEmission.enabled = false;
        animator.enabled = false;
    }

    private void OnKnifeSwiped(ref float value)
    {
        if (gameManager.playerDataU1.sound && !run)
        {
            soundLink = SoundManager.PlayLooped("sawIdle");
            run = true;
        }
        particlesMainEmission.enabled = true;
        animator.enabled = true;
        particlesThrustEmission.enabled = false;
    }

    private void OnSwitchMode(bool next)
    {
        ResetSaw();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        particlesThrustEmission.enabled = true; ;
    }
}
