/*
 * Makes a knife model vanish a short while after it is thrown and reappear on the next swipe, with
 * particle bursts and a sound along the way. A swipe marks the knife ready. A thrust or game over
 * then starts a two-second timer that hides the renderer, while a new swipe cancels the timer and
 * shows the renderer again. Mode switches cancel the timer, and both mode switches and disabling
 * show the renderer and clear ready.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;

public class ShadowKnifeControl : MonoBehaviour
{
    [SerializeField] private ParticleSystem particlesExit;
    [SerializeField] private ParticleSystem particlesEnter;
    private Renderer renderer;
    private Coroutine invisCoroutine;
    private WaitForSeconds wait2s;
    private WaitForSeconds wait02s;
    private bool ready;

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
        wait2s = new WaitForSeconds(2f);
        wait02s = new WaitForSeconds(0.2f);
        ready = false;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onSwitchMode += OnSwitchMode;
    }

    private void OnDisable()
    {
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onSwitchMode -= OnSwitchMode;

        renderer.enabled = true;
        ready = false;
    }

    private void OnSwitchMode(bool next)
    {
        if (invisCoroutine != null)
        {
            StopCoroutine(invisCoroutine);
        }

        renderer.enabled = true;
        ready = false;
    }

    private void OnGameOver(ref Collider col)
    {
        StartInvis();
    }

    private void OnKnifeSwiped(ref float value)
    {
        if (invisCoroutine != null)
        {
            StopCoroutine(invisCoroutine);
        }

        if (!renderer.enabled)
        {
            particlesEnter.Emit(20);
            renderer.enabled = true;
        }

        ready = true;
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        StartInvis();
    }

    private void StartInvis()
    {
        if (invisCoroutine != null)
        {
            StopCoroutine(invisCoroutine);
        }

        // With no swipe since the last reset, nothing is scheduled, so a thrust or game over right
        // after a mode switch leaves the knife visible.
        if (ready)
        {
            invisCoroutine = StartCoroutine(InvisCoroutine());
        }
    }

    private IEnumerator InvisCoroutine()
    {
        yield return wait2s;
        SoundManager.Play("rikiPuf");
        particlesExit.Emit(20);
        // The 0.2 s gap lets the exit particles start before the mesh disappears.
        yield return wait02s;
        renderer.enabled = false;
        invisCoroutine = null;
    }
}
