/*
 * Shows progress toward the golden bug as a row of bar objects. The visible count comes from
 * Generator.GetDistanceToGoldenBug, clamped to the number of bars. On enable the count is set
 * without animation. An animated update at distance zero plays the full-prize animation, shows
 * every bar and hides them again a second later through a stored coroutine, which the next update
 * cancels first.
 */
using System.Collections;
using UnityEngine;

public class EndlessPrizeCounterControl : MonoBehaviour
{
    [SerializeField] private Transform barsParent;

    private Transform[] bars;
    private Generator generator;
    private GameManager gameManager;
    private Animator anim;
    private Coroutine disableBarsCoroutine;
    private WaitForSeconds wait1s;

    private void Awake()
    {
        generator = FindObjectOfType<Generator>();
        gameManager = FindObjectOfType<GameManager>();
        anim = GetComponent<Animator>();
        // The array is created as RectTransform[], so each child stored into it must be a
        // RectTransform at runtime.
        bars = new RectTransform[barsParent.childCount];
        for (int i = 0; i < barsParent.childCount; i++)
        {
            bars [i] = barsParent.GetChild(i);
        }
        wait1s = new WaitForSeconds(1);
    }

    private void OnEnable()
    {
        SetPrizeCounter(false);
    }

    public void SetPrizeCounter(bool animated = true)
    {
        int shownBars = generator.GetDistanceToGoldenBug();
        // For example, with 5 bars a distance of 3 shows bars 0 to 2, and a distance of 9 shows
        // all 5.
        shownBars = Mathf.Clamp(shownBars, 0, bars.Length);
        // Hides every bar first so only the first shownBars bars end up visible; a full prize's
        // pending hide would erase them.
        if (disableBarsCoroutine != null)
        {
            StopCoroutine(disableBarsCoroutine);
        }
        DisableEnableBars(bars.Length, false);
        if (animated)
        {
            if (shownBars == 0) // полный приз
            {
                anim.SetTrigger("fullPrize");
                disableBarsCoroutine = StartCoroutine(DisableBarsWithPause());
                // A full prize lights every bar, and SetShootAnim then fires the trigger named by
                // the bar count.
                shownBars = bars.Length;
                gameManager.SetSmile(true);
            }
            SetShootAnim(shownBars);
        }
        DisableEnableBars(shownBars, true);
    }

    private void DisableEnableBars(int count, bool enable)
    {
        for (int i = 0; i < count; i++)
        {
            bars [i].gameObject.SetActive(enable);
        }
    }

    public void SetShootAnim(int count)
    {
        // The trigger name is the count as text, such as "3", so the animator needs a trigger for
        // each count that can occur.
        anim.SetTrigger(string.Format("{0}", count));
    }

    private IEnumerator DisableBarsWithPause()
    {
        yield return wait1s;
        DisableEnableBars(bars.Length, false);
    }
}
