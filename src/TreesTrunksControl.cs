/*
 * Shakes tree trunks near where the knife lands. NewThrust records which side was hit, by matching
 * the collider against leftColliders, and keeps the hit tree's transform. Each thrust collects
 * that side's trunks within 50 units of its y and replaces any running Vibrate. Vibrate moves each
 * collected trunk by the curve value along a random sign per axis and tilts the hit tree by the
 * same value on every axis. It then sets the tree to a fixed rotation.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TreesTrunksControl : MonoBehaviour
{
    public enum TrunksSide { Left, Right }

    [SerializeField]
    private Collider[] leftColliders;

    [SerializeField]
    private Transform[] leftTrunks;
    [SerializeField]
    private Transform[] rightTrunks;

    [SerializeField]
    private AnimationCurve curve;

    private float curveLenght;
    private Transform curTree;
    private const float offset = 50f;
    private List<Transform> curTrunks = new List<Transform>();
    private Coroutine vibrateCoroutine;
    private TrunksSide side;

    private void Awake()
    {
        curveLenght = curve.keys[curve.length - 1].time;
    }

    private void OnEnable()
    {
        EventManager.onNewThrust += NewThrust;
        EventManager.onKnifeThrusted += Thrust;
    }

    private void OnDisable()
    {
        EventManager.onNewThrust -= NewThrust;
        EventManager.onKnifeThrusted -= Thrust;
    }

    private void Thrust(Vector3 pos, bool newThrust)
    {
        curTrunks.Clear();
        Transform[] trunks = leftTrunks;
        if (side == TrunksSide.Right)
        {
            trunks = rightTrunks;
        }
        foreach (Transform trunk in trunks)
        {
            // Keeps trunks with y strictly between pos.y - 50 and pos.y + 50; a thrust at y 120
            // selects trunks above 70 and below 170.
            if (trunk.position.y - offset < pos.y)
            {
                if (trunk.position.y + offset > pos.y)
                {
                    curTrunks.Add(trunk);
                }
            }
        }
        if (vibrateCoroutine != null)
        {
            StopCoroutine(vibrateCoroutine);
        }
        // With no trunks in range, any running shake is stopped and none starts, so the tree is
        // not tilted either.
        if (curTrunks.Count > 0)
        {
            vibrateCoroutine = StartCoroutine(Vibrate());
        }
    }

    private void NewThrust(ref Collider col, bool changeDirection)
    {
        // Any collider not found in leftColliders counts as the right side.
        side = TrunksSide.Right;
        foreach (Collider leftCollider in leftColliders)
        {
            if (leftCollider == col)
            {
                side = TrunksSide.Left;
                break;
            }
        }
        curTree = col.transform;
    }

    private IEnumerator Vibrate()
    {
        Vector3[] startPositions = new Vector3[curTrunks.Count];
        Vector3 curTreeStartRot = curTree.eulerAngles;

        for (int i = 0; i < curTrunks.Count; i++)
        {
            startPositions[i] = curTrunks[i].position;
        }
        float time = Time.time;

        Vector3[] random = new Vector3[curTrunks.Count];
        for (int i = 0; i < curTrunks.Count; i++)
        {
            // Integer Random.Range excludes its upper bound, so each axis gets +1 or -1.
            random[i].x = Random.Range(0, 2) == 0 ? 1 : -1;
            random[i].y = Random.Range(0, 2) == 0 ? 1 : -1;
            random[i].z = Random.Range(0, 2) == 0 ? 1 : -1;
        }

        while (Time.time - time <= curveLenght)
        {
            float newValue = curve.Evaluate(Time.time - time);
            for (int i = 0; i < curTrunks.Count; i++)
            {
                curTrunks[i].position = new Vector3(startPositions[i].x + newValue * random[i].x, startPositions[i].y + newValue * random[i].y, startPositions[i].z + newValue * random[i].z);
            }
            curTree.eulerAngles = new Vector3(curTreeStartRot.x + newValue, curTreeStartRot.y + newValue, curTreeStartRot.z + newValue);

            yield return null;
        }
        // The tree ends at a fixed (-90, 0, 0) whatever its start rotation, and the trunks stay at
        // their last offsets.
        curTree.eulerAngles = new Vector3(-90f, 0f, 0f);

        vibrateCoroutine = null;
    }

}
