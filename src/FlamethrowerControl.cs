/*
 * Shows flame particles and plays start and looped fire sounds when the knife is thrust or hits a
 * target, switching whole GameObjects on and off rather than emission. On game over while firing,
 * the fail particles stay visible until the next swipe hides them. Mode switch and disable do a
 * full reset that also hides the fail particles.
 */
using UnityEngine;

public class FlamethrowerControl : MonoBehaviour
{
    [SerializeField]
    private GameObject particlesMainGo;

    [SerializeField]
    private GameObject particlesFailGo;

    bool run;
    GameManager gameManager;

    private int? soundLink = null;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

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
        ResetFlamer(true);
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    /// <summary>
    /// run is read before ResetFlamer clears it, so fail particles appear only if the flame was on.
    /// </summary>
    private void OnGameOver(ref Collider col)
    {
        if (run)
        {
            particlesFailGo.SetActive(true);
        }
        ResetFlamer(false);

    }

    /// <summary>
    /// full is false only on game over, which keeps the fail particles that were just shown.
    /// </summary>
    private void ResetFlamer(bool full = true)
    {
        run = false;
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }
        soundLink = null;
        particlesMainGo.SetActive(false);
        if (full)
        {
            particlesFailGo.SetActive(false);
        }
    }

    private void OnKnifeSwiped(ref float value)
    {
        particlesFailGo.SetActive(false);
    }

    private void OnSwitchMode(bool next)
    {
        ResetFlamer(true);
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
        // Start sound and loop play only on the first thrust or target hit of a run; later ones
        // only keep the particles active.
        if (gameManager.playerDataU1.sound && !run)
        {
            SoundManager.Play("flamethrowerStart");
            soundLink = SoundManager.PlayLooped("flamethrowerFire");
        }
        run = true;
        particlesMainGo.SetActive(true);
    }
}
