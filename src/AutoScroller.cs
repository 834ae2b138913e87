/*
 * Pages a wide RectTransform sideways between nine fixed stops. During a drag, the left and right
 * offsets follow the pointer, kept within the range captured at Awake. On release, a swipe of at
 * least swipeSens moves one stop in the swipe direction and a shorter one snaps back to the
 * current stop. Each move runs as a coroutine that eases the offsets along an AnimationCurve.
 * While the player data flag shopThirdTutor is set, drags and SetScrolState are ignored and
 * enabling the object plays a fixed scroll sequence instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoScroller : MonoBehaviour
{
    [SerializeField]
    private RectTransform rect;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private Toggle[] toggles;
    /// <summary>
    /// Minimum release distance for a page turn, measured in the same 1000-unit width that
    /// ratioScreenX converts to.
    /// </summary>
    [SerializeField]
    private float swipeSens;
    /// <summary>
    /// The stop last scrolled to. Dragging moves the rect without changing it.
    /// </summary>
    private ScrolState state;
    /// <summary>
    /// Time of the curve's last key, which sets how long each Scroll runs.
    /// </summary>
    private float curveLenght;
    /// <summary>
    /// Converts pixels to a 1000-unit screen width. On a 2000-pixel screen, a 100-pixel drag
    /// becomes 50 units.
    /// </summary>
    private float ratioScreenX;
    private GameManager gameManager;
    private Dictionary<ScrolState, Vector2> scrollCoordinates;
    /// <summary>
    /// Right offset at Awake, used as the drag bound: the left offset is clamped to
    /// [-cacheRectRight, 0] and the right offset to [0, cacheRectRight].
    /// </summary>
    private float cacheRectRight;

    private void Awake()
    {
        gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
        // An empty curve makes this index -1, which throws.
        curveLenght = curve.keys[curve.length-1].time;
        state = ScrolState.L;
        ratioScreenX = 1000f / Screen.width;
        cacheRectRight = rect.offsetMax.x;
        scrollCoordinates = new Dictionary<ScrolState, Vector2>();
        CacheCoordinates();
    }

    /// <summary>
    /// Each pair is (offsetMin.x, offsetMax.x). Every pair differs by 5304, for example 3984 -
    /// (-1320), so moving between stops shifts the rect without resizing it. L puts the left offset
    /// at 0 and M6 puts the right offset at 0.
    /// </summary>
    private void CacheCoordinates()
    {
        scrollCoordinates.Add(ScrolState.L, new Vector2(0f, 5304f));
        scrollCoordinates.Add(ScrolState.L2, new Vector2(-654f, 4650f));
        scrollCoordinates.Add(ScrolState.M, new Vector2(-1320f, 3984f));
        scrollCoordinates.Add(ScrolState.H, new Vector2(-1990f, 3314f));
        scrollCoordinates.Add(ScrolState.M2, new Vector2(-2660f, 2644f));
        scrollCoordinates.Add(ScrolState.M3, new Vector2(-3330f, 1974f));
        scrollCoordinates.Add(ScrolState.M4, new Vector2(-3996f, 1308f));
        scrollCoordinates.Add(ScrolState.M5, new Vector2(-4660f, 644f));
        scrollCoordinates.Add(ScrolState.M6, new Vector2(-5304f, 0f));
    }

    private void OnEnable()
    {
        // Awake runs before OnEnable, so gameManager is already set here.
        if (gameManager.playerData.shopThirdTutor)
        {
            StartCoroutine(TutorScroll());
        }
    }

    /// <summary>
    /// Takes BaseEventData so that an EventTrigger can call it, and casts it to PointerEventData.
    /// Both offsets move by the same scaled delta but are clamped separately.
    /// </summary>
    public void OnDrag(BaseEventData eventData)
    {
        if (gameManager.playerData.shopThirdTutor)
        {
            return;
        }
        PointerEventData ptr = (PointerEventData)eventData;
        Vector2 delta = ptr.delta * ratioScreenX;
        rect.offsetMin = new Vector2(Mathf.Clamp(rect.offsetMin.x + delta.x, -cacheRectRight, 0f), rect.rect.yMin);
        rect.offsetMax = new Vector2(Mathf.Clamp(rect.offsetMax.x + delta.x, 0f, cacheRectRight), rect.rect.yMax);
    }

    public void OnEndDrag(BaseEventData eventData)
    {
        if (gameManager.playerData.shopThirdTutor)
        {
            return;
        }
        PointerEventData ptr = (PointerEventData)eventData;
        // Positive when the pointer moved left, which advances to the next stop. Pressing at 800
        // and releasing at 500 on a 1000-pixel screen gives 300.
        float dist = (ptr.pressPosition.x - ptr.position.x) * ratioScreenX;
        // A short swipe snaps back to the current stop, undoing the drag without changing state.
        if (Mathf.Abs(dist) < swipeSens)
        {
            switch (state)
            {
                case ScrolState.L:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
                    break;
                case ScrolState.L2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
                    break;
                case ScrolState.M:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
                    break;
                case ScrolState.H:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
                    break;
                case ScrolState.M2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
                    break;
                case ScrolState.M3:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
                    break;
                case ScrolState.M4:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
                    break;
                case ScrolState.M5:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
                    break;
                case ScrolState.M6:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
                    break;
            }
        }
        else if(dist > 0f)
        {
            // M6 has no case, so a further left swipe from it starts no scroll and the offsets
            // stay where the drag left them.
            switch (state)
            {
                case ScrolState.L:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
                    state = ScrolState.L2;
                    break;
                case ScrolState.L2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
                    state = ScrolState.M;
                    break;
                case ScrolState.M:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
                    state = ScrolState.H;
                    break;
                case ScrolState.H:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
                    state = ScrolState.M2;
                    break;
                case ScrolState.M2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
                    state = ScrolState.M3;
                    break;
                case ScrolState.M3:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
                    state = ScrolState.M4;
                    break;
                case ScrolState.M4:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
                    state = ScrolState.M5;
                    break;
                case ScrolState.M5:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
                    state = ScrolState.M6;
                    break;
            }
        }
        else
        {
            // L has no case, so a right swipe from the first stop starts no scroll either.
            switch (state)
            {
                case ScrolState.L2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
                    state = ScrolState.L;
                    break;
                case ScrolState.M:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
                    state = ScrolState.L2;
                    break;
                case ScrolState.H:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
                    state = ScrolState.M;
                    break;
                case ScrolState.M2:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
                    state = ScrolState.H;
                    break;
                case ScrolState.M3:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
                    state = ScrolState.M2;
                    break;
                case ScrolState.M4:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
                    state = ScrolState.M3;
                    break;
                case ScrolState.M5:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
                    state = ScrolState.M4;
                    break;
                case ScrolState.M6:
                    StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
                    state = ScrolState.M5;
                    break;
            }
        }
    }

    /// <summary>
    /// Evaluates the curve at the elapsed time and lerps both offsets from where they started to
    /// the target.
    /// </summary>
    private IEnumerator Scroll(Vector2 offset)
    {
        float startLeft = rect.offsetMin.x;
        float startRight = rect.offsetMax.x;
        float left = offset.x;
        float right = offset.y;
        float time = Time.time;
        while (Time.time - time <= curveLenght)
        {
            float progress = curve.Evaluate(Time.time - time);
            // Mathf.Lerp clamps progress to [0, 1], so a curve that overshoots cannot push past
            // the target.
            float newLeft = Mathf.Lerp(startLeft, left, progress);
            float newRight = Mathf.Lerp(startRight, right, progress);
            rect.offsetMin = new Vector2(newLeft, rect.rect.yMin);
            rect.offsetMax = new Vector2(newRight, rect.rect.yMax);
            yield return null;
        }
        // The last frame of the loop can stop short, so the exact target is set once time runs
        // out.
        rect.offsetMin = new Vector2(left, rect.rect.yMin);
        rect.offsetMax = new Vector2(right, rect.rect.yMax);
    }

    /// <summary>
    /// Jumps straight to H, waits half a second, and then eases back through M and L2 to L. Each
    /// yield on StartCoroutine waits for the previous scroll to finish. state is not touched.
    /// </summary>
    private IEnumerator TutorScroll()
    {
        rect.offsetMin = new Vector2(scrollCoordinates[ScrolState.H].x, rect.rect.yMin);
        rect.offsetMax = new Vector2(scrollCoordinates[ScrolState.H].y, rect.rect.yMax);
        yield return new WaitForSeconds(.5f);
        yield return StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
        yield return StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
        yield return StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
    }

    /// <summary>
    /// Returns early when the object is inactive, because Unity refuses to start a coroutine on an
    /// inactive object.
    /// </summary>
    public void SetScrolState(int index)
    {
        if (!gameObject.activeInHierarchy || gameManager.playerData.shopThirdTutor)
        {
            return;
        }
        // This is a separate if rather than part of the chain below. An index of 12 or less
        // matches none of the branches below, so only one scroll starts.
        if (index <= 12)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.L]));
            state = ScrolState.L;
        }
        if (index > 12 && index <= 24)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.L2]));
            state = ScrolState.L2;
        }
        else if (index > 24 && index <= 36)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M]));
            state = ScrolState.M;
        }
        else if (index > 36 && index <= 48)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.H]));
            state = ScrolState.H;
        }
        else if (index > 48 && index <= 60)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M2]));
            state = ScrolState.M2;
        }
        else if (index > 60 && index <= 66)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M3]));
            state = ScrolState.M3;
        }
        else if (index > 66 && index <= 78)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M4]));
            state = ScrolState.M4;
        }
        else if (index > 78 && index <= 90)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M5]));
            state = ScrolState.M5;
        }
        else if (index > 90)
        {
            StartCoroutine(Scroll(scrollCoordinates[ScrolState.M6]));
            state = ScrolState.M6;
        }
    }
}
