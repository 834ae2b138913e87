/*
 * Scrolls a RectTransform vertically from its starting y toward the mirrored y by following an
 * animation curve. Enabling the object resets the position and starts the scroll after the start
 * pause. Pressing stops the scroll, and releasing restarts it after the other pause from wherever
 * the content now sits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AboutAutoScroll : MonoBehaviour
{
    [SerializeField]
    private RectTransform rect;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private float pauseStart;
    [SerializeField]
    private float pauseAfterScroll;

    private float curveLenght;
    private WaitForSeconds waitStart;
    private WaitForSeconds waitScroll;
    private Coroutine scrollCoroutine;

    private float startPos;
    private float endPos;

    private void Awake()
    {
        // The curve's length is the time of its last key, so the curve needs at least one key.
        curveLenght = curve.keys[curve.length - 1].time;
        waitStart = new WaitForSeconds(pauseStart);
        waitScroll = new WaitForSeconds(pauseAfterScroll);

        startPos = rect.anchoredPosition.y;
        // The end mirrors the start around zero, so a start of 500 gives an end of -500.
        endPos = -startPos;
    }

    private void OnEnable()
    {
        scrollCoroutine = StartCoroutine(AutoScroll(waitStart));
        // StartCoroutine runs the coroutine only up to its first yield, the wait, so the coroutine
        // reads this reset position after the pause.
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, startPos);
    }

    private void OnDisable()
    {
        if(scrollCoroutine != null) StopCoroutine(scrollCoroutine);
    }

    public void OnPointerDown()
    {
        if(scrollCoroutine != null) StopCoroutine(scrollCoroutine);
    }

    public void OnPointerUp()
    {
        scrollCoroutine = StartCoroutine(AutoScroll(waitScroll));
    }

    private IEnumerator AutoScroll(WaitForSeconds wait)
    {
        yield return wait;

        float curPos = rect.anchoredPosition.y;
        // The current y becomes a fraction of the full travel, and the clock is set back by that
        // share of the curve. For example, y 0 between 500 and -500 gives 0.5, so with a length of
        // 10 the curve resumes at time 5.
        float t = Mathf.InverseLerp(startPos, endPos, curPos);

        float time = Time.time - t * curveLenght;

        // The loop never ends on its own and stops only through StopCoroutine or when the object
        // is disabled.
        while (true)
        {
            float newY = Mathf.Lerp(startPos, endPos, curve.Evaluate(Time.time - time));
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, newY);

            yield return null;
        }
    }
}
