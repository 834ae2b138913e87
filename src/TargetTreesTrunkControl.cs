/*
 * Shakes the trunk each time a knife hits the target by adding the curve's value to its rotation
 * for the length of the curve.
 */
using System.Collections;
using UnityEngine;

public class TargetTreesTrunkControl : MonoBehaviour 
{
    [SerializeField]
    private AnimationCurve curve = null;

    private Transform thisTransform;
    private float curveLenght;

    private void Awake()
    {
        thisTransform = transform;
        curveLenght = curve.keys[curve.length - 1].time;
    }

    private void OnEnable()
    {
        EventManager.onKnifeTarget += KnifeTarget;
    }

    private void OnDisable()
    {
        EventManager.onKnifeTarget -= KnifeTarget;
    }

    private void KnifeTarget(ref int points)
    {
        VibrateTrunk();
    }

    private void VibrateTrunk()
    {
        StartCoroutine(Vibrate());
    }

    private IEnumerator Vibrate()
    {
        Vector3 startRot = thisTransform.eulerAngles;

        float time = Time.time;
        // Random signs give the x and y tilt one of four directions, while z always gets the
        // positive curve value. Each shake starts from the current angles, so one started
        // mid-shake builds on them.
        int x = Random.Range(0, 2) == 0 ? 1 : -1;
        int y = Random.Range(0, 2) == 0 ? 1 : -1;
        while (Time.time - time <= curveLenght)
        {
            float newValue = curve.Evaluate(Time.time - time);
            thisTransform.eulerAngles = new Vector3(startRot.x + newValue * x, startRot.y + newValue * y, startRot.z + newValue);
            yield return null;
        }
    }
}
