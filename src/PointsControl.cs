/*
 * Shows floating score sprites from a fixed pool of child objects and flies them into a per-mode
 * counter. Each pooled item is kept in one of three lists: free, active while its spawn animation
 * plays, or moving toward its target. SpawnText dresses and places a free item and applies its
 * points. The finish-animation event then moves it to the moving list. One shared coroutine flies
 * all moving items, credits them on arrival and returns them to the free list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointsControl : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve = null;
    [SerializeField]
    private Transform zenPointMovingTarget = null;
    [SerializeField]
    private Transform endlessPointMovingTarget = null;
    [SerializeField]
    private Transform treesPointMovingTarget = null;
    [SerializeField]
    private Transform targetPointMovingTarget = null;
    [SerializeField]
    private Sprite[] pointsSprite = null;
    [SerializeField]
    private Sprite zenTurnSprite = null;
    [SerializeField]
    private Sprite zenThrustSprite = null;
    [SerializeField]
    private Sprite endlessThrustSprite = null;
    [SerializeField]
    private Sprite treesThrustSprite = null;
    [SerializeField]
    private Sprite targetThrustSprite = null;

    private List<MovingPoint> freePoints = new List<MovingPoint>();
    private List<MovingPoint> activePoints = new List<MovingPoint>();
    private List<MovingPoint> movingPoints = new List<MovingPoint>();

    private float curveLenght;
    /// <summary>
    /// Handle of the single flight coroutine; null means none is running, which lets
    /// SetAnimationFinishTransform start a new one.
    /// </summary>
    private Coroutine moovingTextToTargetCoroutine = null;
    private GameManager gm;
    private Vector3 spawnScale;
    private Quaternion spawnRotation;

    private void Awake()
    {
        EventManager.onFinishAnimation += SetAnimationFinishTransform;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onMenu += OnMenu;
        gm = FindObjectOfType<GameManager>();
        curveLenght = curve.keys[curve.length - 1].time;
        spawnRotation = Quaternion.identity;
        spawnScale = new Vector3(1f, 1f, 1f);

        // Every direct child becomes a pooled item and starts hidden, so the child count caps how
        // many scores can show at once.
        foreach (Transform point in transform)
        {
            freePoints.Add(new MovingPoint(point));
            point.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        EventManager.onFinishAnimation -= SetAnimationFinishTransform;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onMenu -= OnMenu;
    }

    private void OnMenu()
    {
        ResetPoints();
    }

    private void OnSwitchMode(bool next)
    {
        ResetPoints();
    }

    /// <summary>
    /// Game over plays the exit animation on items still spawning and returns all items to the pool
    /// without hiding them, so those animations can play out; items in flight stop where they are.
    /// </summary>
    private void OnGameOver(ref Collider col)
    {
        foreach (MovingPoint p in activePoints)
        {
            p.animator.SetTrigger("exit");
        }

        ResetPoints(false);
    }

    private void ResetPoints(bool disable = true)
    {
        // The flight coroutine is stopped and its handle cleared before the lists are emptied, so
        // a later finish event starts a fresh coroutine instead of seeing a stale handle.
        if (moovingTextToTargetCoroutine != null)
        {
            StopCoroutine(moovingTextToTargetCoroutine);
            moovingTextToTargetCoroutine = null;
        }

        freePoints.AddRange(activePoints);
        freePoints.AddRange(movingPoints);
        activePoints.Clear();
        movingPoints.Clear();

        if (!disable)
        {
            return;
        }

        foreach (MovingPoint p in freePoints)
        {
            p.gameObject.SetActive(false);
        }
    }

    public void SpawnText(Vector3 pivotPos, Vector3 centerPos, float angular, int points, PoinsType type, GameMode mode)
    {
        // With the pool exhausted the score is dropped: no sprite appears and no points are
        // applied.
        if (freePoints.Count == 0)
        {
            return;
        }

        MovingPoint targetPointText = freePoints[0];
        activePoints.Add(targetPointText);
        freePoints.Remove(targetPointText);

        Vector3 pos;
        string trigger;

        switch (type)
        {
            case PoinsType.Turn:
                pos = centerPos;
                // A negative angular value picks turnRight and leaves the type sprite unflipped;
                // zero or positive picks turnLeft and flips it.
                trigger = angular < 0f ? "turnRight" : "turnLeft";
                break;
            case PoinsType.Thrust:
                pos = pivotPos;
                trigger = "thrust";
                break;
            default:
                pos = Vector3.zero;
                trigger = string.Empty;
                break;
        }


        targetPointText.points = points;
        // The points value indexes the number sprites directly, so it must lie between 0 and the
        // array length minus one.
        targetPointText.pointSprite.sprite = pointsSprite[points];

        if (type == PoinsType.Thrust)
        {
            switch (mode)
            {
                case GameMode.Endless:
                    targetPointText.typeSprite.sprite = endlessThrustSprite;
                    break;
                case GameMode.Meditation:
                    targetPointText.typeSprite.sprite = zenThrustSprite;
                    break;
                case GameMode.Trees:
                    targetPointText.typeSprite.sprite = treesThrustSprite;
                    break;
                case GameMode.Target:
                    targetPointText.typeSprite.sprite = targetThrustSprite;
                    break;
            }

            targetPointText.typeSprite.flipX = false;
        }

        if (type == PoinsType.Turn)
        {
            // Only Meditation replaces the turn sprite; in other modes the item keeps the sprite
            // it already carries.
            if (mode == GameMode.Meditation)
            {
                targetPointText.typeSprite.sprite = zenTurnSprite;
            }
            targetPointText.typeSprite.flipX = angular < 0f ? false : true;
        }

        switch (mode)
        {
            case GameMode.Endless:
                targetPointText.targetTransfrom = endlessPointMovingTarget;
                break;
            case GameMode.Meditation:
                targetPointText.targetTransfrom = zenPointMovingTarget;
                break;
            case GameMode.Trees:
                targetPointText.targetTransfrom = treesPointMovingTarget;
                break;
            case GameMode.Target:
                targetPointText.targetTransfrom = targetPointMovingTarget;
                break;
        }

        targetPointText.transform.position = pos;
        targetPointText.transform.rotation = spawnRotation;
        targetPointText.transform.localScale = spawnScale;

        targetPointText.childTransform.rotation = spawnRotation;
        targetPointText.childTransform.localScale = spawnScale;

        targetPointText.startPosition = pos;

        targetPointText.pointSprite.color = Color.white;
        // A negative start time marks the flight as not started; the flight coroutine stamps the
        // real time on the first frame it handles the item.
        targetPointText.startTime = -1f;

        targetPointText.gameObject.SetActive(true);

        targetPointText.animator.SetTrigger(trigger);
        // Points are applied at spawn, and on arrival SetSinglePoint is called with the same
        // value.
        gm.ApplySinglePoint(targetPointText.points);
    }

    /// <summary>
    /// Receives the transform whose spawn animation ended; the matching active item is switched to
    /// moving and told to fade.
    /// </summary>
    public void SetAnimationFinishTransform(Transform tr)
    {
        foreach (MovingPoint p in activePoints)
        {
            if (p.transform == tr)
            {
                activePoints.Remove(p);
                movingPoints.Add(p);
                p.animator.SetTrigger("fade");
                // Leaving the loop right after changing the list keeps the enumerator from being
                // used on a modified list, which would throw.
                break;
            }
        }

        if (moovingTextToTargetCoroutine == null)
        {
            moovingTextToTargetCoroutine = StartCoroutine(MooveTextToTarget());
        }
    }

    private IEnumerator MooveTextToTarget()
    {
        while (movingPoints.Count != 0)
        {
            for (int i = 0; i < movingPoints.Count; i++)
            {
                MovingPoint point = movingPoints[i];

                if (point.startTime < 0)
                {
                    point.startTime = Time.time;
                }

                // Each item's progress comes from the curve at its own elapsed time, so items that
                // started later lag behind; LerpUnclamped lets curve values past 1 overshoot the
                // target.
                point.transform.position = Vector3.LerpUnclamped(point.startPosition, point.targetTransfrom.position, curve.Evaluate(Time.time - point.startTime));

                // Unity's Vector3 equality is approximate, so an item is released once it is
                // within a tiny distance of the target; the curve has to reach 1 for this to
                // happen.
                if (point.transform.position == point.targetTransfrom.position)
                {
                    point.gameObject.SetActive(false);
                    gm.SetSinglePoint(point.points);

                    movingPoints.Remove(point);
                    freePoints.Add(point);
                }
            }
            yield return null;
        }
        moovingTextToTargetCoroutine = null;
    }
}

/// <summary>
/// Caches the components of one pooled child. Its own SpriteRenderer shows the number and the
/// SpriteRenderer on its first child shows the score type. The Animator on the root receives the
/// spawn, fade and exit triggers.
/// </summary>
internal class MovingPoint
{
    public Transform transform;
    public Transform childTransform;
    public GameObject gameObject;
    public Vector3 startPosition;
    public Transform targetTransfrom;
    public SpriteRenderer pointSprite;
    public SpriteRenderer typeSprite;
    public Animator animator;

    public float startTime;
    public int points;

    public MovingPoint(Transform tr)
    {
        transform = tr;
        gameObject = tr.gameObject;
        pointSprite = tr.GetComponent<SpriteRenderer>();
        // Requires the pooled child to have at least one child of its own.
        childTransform = transform.GetChild(0);
        typeSprite = childTransform.GetComponent<SpriteRenderer>();
        animator = tr.GetComponent<Animator>();
    }
}
