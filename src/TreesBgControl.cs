/*
 * Moves six background layers vertically for parallax, each layer's y being a height times its own
 * ratio. Awake reads the move curve and a starting height from CameraControl, so one must exist in
 * the scene. OnEnable snaps every layer to camY times its ratio. Move starts a Parallax coroutine
 * that eases each layer from its current y to target times its ratio, using the curve value as
 * progress. Only y changes; x and z are kept.
 */
using System.Collections;
using UnityEngine;
using Scripts.Utilities;

public class TreesBgControl : Singleton<TreesBgControl>
{
    [SerializeField]
    private Transform bg;
    [SerializeField]
    private float ratioBg;

    [SerializeField]
    private Transform trees;
    [SerializeField]
    private float ratioTrees;

    [SerializeField]
    private Transform backTrees;
    [SerializeField]
    private float ratioBackTrees;

    [SerializeField]
    private Transform hills;
    [SerializeField]
    private float ratioHills;

    [SerializeField]
    private Transform rocks;
    [SerializeField]
    private float ratioRocks;

    [SerializeField]
    private Transform sun;
    [SerializeField]
    private float ratioSun;

    private AnimationCurve curve;
    private float curveLenght;

    private float camY;

    private void Awake()
    {
        var control = Instance;
        var cameraControl = FindObjectOfType<CameraControl>();
        curve = cameraControl.GetMoveCurve();
        camY = cameraControl.GetTreesY();
        // The curve's last key time bounds how long each Parallax run lasts.
        curveLenght = curve.keys[curve.length - 1].time;
    }

    private void OnEnable()
    {
        bg.position = new Vector3(bg.position.x, camY * ratioBg, bg.position.z);
        sun.position = new Vector3(sun.position.x, camY * ratioSun, sun.position.z);
        rocks.position = new Vector3(rocks.position.x, camY * ratioRocks, rocks.position.z);
        hills.position = new Vector3(hills.position.x, camY * ratioHills, hills.position.z);
        backTrees.position = new Vector3(backTrees.position.x, camY * ratioBackTrees, backTrees.position.z);
        trees.position = new Vector3(trees.position.x, camY * ratioTrees, trees.position.z);
    }

    public void Move(float target)
    {
        // Every call starts its own coroutine, so overlapping calls both write the layers each
        // frame.
        StartCoroutine(Parallax(target));
    }

    private IEnumerator Parallax(float target)
    {
        float treesStart = trees.position.y;
        float backTreesStart = backTrees.position.y;
        float hillsStart = hills.position.y;
        float rocksStart = rocks.position.y;
        float sunStart = sun.position.y;
        float bgStart = bg.position.y;

        // End heights scale with each ratio. With target 100, a ratio of 0.5 ends at 50 and a
        // ratio of 1 ends at 100, so layers with larger ratios travel further.
        float treesEnd = target * ratioTrees;
        float backTreesEnd = target * ratioBackTrees;
        float hillsEnd = target * ratioHills;
        float rocksEnd = target * ratioRocks;
        float sunEnd = target * ratioSun;
        float bgEnd = target * ratioBg;

        float time = Time.time;

        while (Time.time - time <= curveLenght)
        {
            // The curve value at the elapsed time is the Lerp factor, which Mathf.Lerp clamps to
            // 0..1. The last frame within the duration sets the final positions.
            float progress = curve.Evaluate(Time.time - time);

            float newY = Mathf.Lerp(treesStart, treesEnd, progress);
            trees.position = new Vector3(trees.position.x, newY, trees.position.z);
            newY = Mathf.Lerp(backTreesStart, backTreesEnd, progress);
            backTrees.position = new Vector3(backTrees.position.x, newY, backTrees.position.z);
            newY = Mathf.Lerp(hillsStart, hillsEnd, progress);
            hills.position = new Vector3(hills.position.x, newY, hills.position.z);
            newY = Mathf.Lerp(rocksStart, rocksEnd, progress);
            rocks.position = new Vector3(rocks.position.x, newY, rocks.position.z);
            newY = Mathf.Lerp(sunStart, sunEnd, progress);
            sun.position = new Vector3(sun.position.x, newY, sun.position.z);
            newY = Mathf.Lerp(bgStart, bgEnd, progress);
            bg.position = new Vector3(bg.position.x, newY, bg.position.z);

            yield return null;
        }
    }

}
