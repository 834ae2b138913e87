/*
 * Moves a target up and down between knives. Each knife spawn stops the current motion and, during
 * gameplay, picks a new height at least minOffset away from the current one. While
 * CurrentNumberStat is below 30 the target eases there once. From 30 up it swings between the two
 * heights without end, at a speed chosen by band. A knife hitting the target stops the motion and
 * plays the action animation.
 */
using System.Collections;
using UnityEngine;

public class TargetControl : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve = null;
    [SerializeField]
    private AnimationCurve curveLooped = null;
    [SerializeField]
    private float height;
    [SerializeField]
    private float minOffset;
    [SerializeField]
    private float speedAttempt2;
    [SerializeField]
    private float speedAttempt3;
    [SerializeField]
    private float speedAttempt4;
    [SerializeField]
    private float speedAttempt5;

    private Transform thisTransform;
    private Animator anim;
    private GameManager gameManager;
    private float start;
    private float curveLenght;
    private float curveLoopedLenght;
    private int targetCount;

    private int? soundLink = null;

    private void Awake()
    {
        thisTransform = transform;
        anim = GetComponent<Animator>();

        // The starting local y is the lower end of the random height range, and height is the
        // upper end.
        start = thisTransform.localPosition.y;
        gameManager = FindObjectOfType<GameManager>();
        curveLenght = curve.keys[curve.length - 1].time;
        curveLoopedLenght = curveLooped.keys[curveLooped.length - 1].time;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSpawned += Move;
        EventManager.onKnifeTarget += Action;
    }

    private void OnDisable()
    {
        SoundManager.Stop(soundLink);

        EventManager.onKnifeSpawned -= Move;
        EventManager.onKnifeTarget -= Action;
    }

    private void Move(Vector3 pos)
    {
        StopAllCoroutines();
        SoundManager.Stop(soundLink);
        if (gameManager.GetGuiState() != GuiState.GamePlay)
        {
            return;
        }

        float targetY;
        float oldY = thisTransform.localPosition.y;
        do
        {
            targetY = Random.Range(start, height);
        } while (oldY - minOffset < targetY && oldY + minOffset > targetY);

        // Bands: under 30 gives a single move; 30–49, 50–99, 100–149 and 150 up use speedAttempt2
        // through speedAttempt5.
        if (gameManager.CurrentNumberStat < 30)
        {
            StartCoroutine(MovePos(targetY));
        }
        else if (gameManager.CurrentNumberStat >= 30 && gameManager.CurrentNumberStat < 50)
        {
            StartCoroutine(LoopMovePos(targetY, speedAttempt2));
        }
        else if (gameManager.CurrentNumberStat >= 50 && gameManager.CurrentNumberStat < 100)
        {
            StartCoroutine(LoopMovePos(targetY, speedAttempt3));
        }
        else if (gameManager.CurrentNumberStat >= 100 && gameManager.CurrentNumberStat < 150)
        {
            StartCoroutine(LoopMovePos(targetY, speedAttempt4));
        }
        else if (gameManager.CurrentNumberStat >= 150)
        {
            StartCoroutine(LoopMovePos(targetY, speedAttempt5));
        }
    }

    private IEnumerator MovePos(float targetY)
    {
        float oldY = thisTransform.localPosition.y;

        SoundManager.Play("target");

        float time = Time.time;
        while (Time.time - time <= curveLenght)
        {
            // LerpUnclamped lets curve values above 1 overshoot the new height; the sound plays
            // once, before the move starts.
            float newY = Mathf.LerpUnclamped(oldY, targetY, curve.Evaluate(Time.time - time));
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, newY, thisTransform.localPosition.z);
            yield return null;
        }
    }

    private IEnumerator LoopMovePos(float targetY, float speed)
    {
        float oldY = thisTransform.localPosition.y;

        float time = Time.time;

        // For positive heights this is the smaller height over the larger and scales the swing
        // rate; heights 2 and 4 give 0.5, so the curve advances at half of speed.
        float equability = oldY > targetY ? targetY / oldY : oldY / targetY;

        while (true)
        {
            float newY = Mathf.Lerp(oldY, targetY, curveLooped.Evaluate((Time.time - time) * speed * equability));
            // The sound plays on each frame the position is within 0.001 of either end of the
            // swing.
            if (Approximately(newY, targetY) || Approximately(newY, oldY))
            {
                SoundManager.Play("target");
            }

            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, newY, thisTransform.localPosition.z);
            yield return null;
        }
    }

    private void SetRandomPos()
    {
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, Random.Range(start, height), thisTransform.localPosition.z);
    }

    private void Action(ref int points)
    {
        SoundManager.Stop(soundLink);
        StopAllCoroutines();
        anim.SetTrigger("action");
    }

    private bool Approximately(float a, float b)
    {
        // True when a lies strictly within 0.001 of b; 1.0005 against 1 passes, 1.002 does not.
        return a > (b - 0.001f) && a < (b + 0.001f);
    }
}
