/*
 * Fires a gun when a swipe's value exceeds animStep in Meditation mode. A coroutine waits until
 * the rigidbody stops rising, then sets the animator's fire trigger. Fire restarts the muzzle and
 * cartridge particle objects, plays the configured sound, and hides the two objects after one and
 * two seconds. Enabling resets the animator, and disabling hides both particle objects.
 */
using System.Collections;
using UnityEngine;

public class GunBayonetControl : MonoBehaviour
{
    [SerializeField]
    private GameObject particlesGo;
    [SerializeField]
    private GameObject cartridgesParticlesGo;
    [SerializeField]
    private float animStep;
    [SerializeField]
    private string fireSound;

    Animator animator;
    Rigidbody rigibody;
    Coroutine animateCoroutine;
    GameManager gameManager;

    WaitForSeconds wait1s;
    WaitForSeconds wait2s;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

        animator = GetComponent<Animator>();
        rigibody = GetComponent<Rigidbody>();

        // Created once and reused by every DisableSystem call.
        wait1s = new WaitForSeconds(1f);
        wait2s = new WaitForSeconds(2f);
    }

    private void OnEnable()
    {
        animator.SetTrigger("reset");
        EventManager.onKnifeSwiped += OnKnifeSwiped;
    }

    private void OnDisable()
    {
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        particlesGo.SetActive(false);
        cartridgesParticlesGo.SetActive(false);
    }

    private void OnKnifeSwiped(ref float value)
    {
        if (value > animStep && gameManager.GetGeneratorMode() == GameMode.Meditation)
        {
            animateCoroutine = StartCoroutine(Animate());
        }
    }

    private IEnumerator Animate()
    {
        // Waits frame by frame while vertical velocity is positive, so the trigger is set at the
        // top of the arc, or at once if the gun is already falling.
        while (rigibody.velocity.y > 0)
        {
            yield return null;
        }
        animator.SetTrigger("fire");
    }

    public void Fire()
    {
        // Deactivating an active object first makes the following SetActive(true) restart its
        // particles.
        if (particlesGo.activeSelf)
        {
            particlesGo.SetActive(false);
        }
        if (cartridgesParticlesGo.activeSelf)
        {
            cartridgesParticlesGo.SetActive(false);
        }

        particlesGo.SetActive(true);
        cartridgesParticlesGo.SetActive(true);
        SoundManager.Play(fireSound);
        StartCoroutine(DisableSystem(particlesGo, wait1s));
        StartCoroutine(DisableSystem(cartridgesParticlesGo, wait2s));
    }

    private IEnumerator DisableSystem(GameObject go, WaitForSeconds wait)
    {
        yield return wait;
        go.SetActive(false);
    }

}
