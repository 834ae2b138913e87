/*
 * Sets scene ambient light from a height, using four colors from the Generator and the camera's
 * move curve and trees y. Heights are split into bands bounded by the trees y and y1 to y3. Inside
 * a band the color is blended between that band's end colors and faded in over the curve. Above
 * y3, or at and below the trees y, the end color is set at once.
 */
using UnityEngine;
using Scripts.Utilities;
using System.Collections;

public class TreesBgAmbientLight : Singleton<TreesBgAmbientLight>
{
    [SerializeField]
    private float y1;
    [SerializeField]
    private float y2;
    [SerializeField]
    private float y3;

    private float y0;
    private Color treesColor0;
    private Color treesColor1;
    private Color treesColor2;
    private Color treesColor3;

    private AnimationCurve curve;
    private float curveLenght;

    private void Awake()
    {
        var treeControl = Singleton<TreesBgAmbientLight>.Instance;
        var camControl = FindObjectOfType<CameraControl>();
        var generatorControl = FindObjectOfType<Generator>();

        curve = camControl.GetMoveCurve();
        y0 = camControl.GetTreesY();
        curveLenght = curve.keys[curve.length - 1].time;

        generatorControl.GetTreesColors(out treesColor0, out treesColor1, out treesColor2, out treesColor3);
    }

    public void SetAmbient(float target)
    {
        // A fade still running from an earlier call would overwrite this one.
        StopAllCoroutines();
        Color newColor = Color.white;
        // The bands assume trees y < y1 < y2 < y3; with trees y 0, y1 10 and a height of 5,
        // progress is 0.5, halfway from the first color to the second.
        if (target > y0 && target <= y1)
        {
            float progress = Mathf.InverseLerp(y0, y1, target);
            newColor = Color.Lerp(treesColor0, treesColor1, progress);
        }
        else if (target > y1 && target <= y2)
        {
            float progress = Mathf.InverseLerp(y1, y2, target);
            newColor = Color.Lerp(treesColor1, treesColor2, progress);
        }
        else if (target > y2 && target <= y3)
        {
            float progress = Mathf.InverseLerp(y2, y3, target);
            newColor = Color.Lerp(treesColor2, treesColor3, progress);
        }
        else if (target > y3)
        {
            RenderSettings.ambientLight = treesColor3;
            return;
        }
        else if (target <= y3)
        {
            RenderSettings.ambientLight = treesColor0;
            return;
        }

        StartCoroutine(Ambient(newColor));
    }

    private IEnumerator Ambient(Color target)
    {
        Color startColor = RenderSettings.ambientLight;
        Color endColor = target;

        float time = Time.time;
        // No final assignment follows the loop, so the last frame's curve value sets the end
        // color.
        while (Time.time - time <= curveLenght)
        {
            float progress = curve.Evaluate(Time.time - time);
            RenderSettings.ambientLight = Color.Lerp(startColor, endColor, progress);

            yield return null;
        }

    }

}
