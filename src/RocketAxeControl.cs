/*
 * Gives an axe a rocket boost after a swipe if its spin slowed. Each swipe starts TurboCoroutine,
 * which samples the rigidbody's z angular velocity, waits startTimer seconds and samples it again.
 * If the spin dropped, it starts the fire sound loop once per run, turns on emission and applies
 * negative z torque shaped by curve until the curve's last key time has passed. Otherwise it
 * resets the axe. Game over, mode switch and disable also reset it.
 */
using System.Collections;
using UnityEngine;

public class RocketAxeControl : MonoBehaviour
{
    [SerializeField]
    private float startTimer;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private ParticleSystem particlesMainSystem;

    private ParticleSystem.EmissionModule particlesMainEmission;

    private float curveLength;
    private Rigidbody thisRig;
    private WaitForSeconds wait;
    private Coroutine turbo;
    private GameManager gameManager;
    private int? soundLink = null;

    bool run;

    private void Awake()
    {
        thisRig = GetComponent<Rigidbody>();
        gameManager = FindObjectOfType<GameManager>();

        particlesMainEmission = particlesMainSystem.emission;

        wait = new WaitForSeconds(startTimer);

        // The boost lasts as long as the time of the curve's last key; for example, keys at 0 and
        // 1.5 give a 1.5 second boost.
        curveLength = curve.keys[curve.length - 1].time;

        run = false;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
    }

    private void OnDisable()
    {
        ResetAxe();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
    }

    private void ResetAxe()
    {
        if (turbo != null)
        {
            // Each swipe starts a turbo of its own, so all of them are stopped.
            StopAllCoroutines();
        }
        particlesMainEmission.enabled = false;
        run = false;
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }
        soundLink = null;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetAxe();
    }

    private void OnSwitchMode(bool next)
    {
        ResetAxe();
    }

    private void OnKnifeSwiped(ref float value)
    {
        // Each swipe starts another turbo; ResetAxe stops them all.
        turbo = StartCoroutine(TurboCoroutine());
    }

    private IEnumerator TurboCoroutine()
    {
        float startSpin = thisRig.angularVelocity.z;
        yield return wait;
        float endSpin = thisRig.angularVelocity.z;
        // z angular velocity fell during the wait. For example, 5 then 3 starts the boost, while 3
        // then 5, or two equal values, reset the axe.
        if (startSpin > endSpin)
        {           
            if (gameManager.playerDataU1.sound && !run)
            {
                SoundManager.Play("fireaxeStart");
                soundLink = SoundManager.PlayLooped("fireaxeIdle");
                run = true;
            }
            particlesMainEmission.enabled = true;
            float time = Time.time;
            while (Time.time - time <= curveLength)
            {
                float progress = curve.Evaluate(Time.time - time);
                // Each frame the curve value is scaled by 10000 and applied as negative z torque;
                // a curve value of 0.5 gives -5000.
                thisRig.AddTorque(0, 0, -progress * 10000, ForceMode.Force);
                yield return null;
            }
        }
        else
        {
            ResetAxe();
        }
    }
}
