using UnityEngine;

namespace UI
{
    /// <summary>
    /// The Zen combo bars: one bar per stuck throw, eight start the golden rush, which then empties
    /// them one per second.
    /// </summary>
    public class ZenComboCounterBarControl : MonoBehaviour
    {
        [SerializeField]
        private Transform barsParent;

        private Transform[] bars;
        private Animator anim;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Also run from the setters: GameManager resets the bars while the Zen panel may not have
        /// been active yet.
        /// </summary>
        private void Init()
        {
            if (bars != null)
            {
                return;
            }
            bars = new Transform[barsParent.childCount];
            anim = GetComponent<Animator>();
            for (int i = 0; i < barsParent.childCount; i++)
            {
                bars[i] = barsParent.GetChild(i);
            }
        }

        /// <summary>
        /// Lights the first <paramref name="value"/> bars (clamped to the bar count).
        /// </summary>
        public void SetComboCounter(int value)
        {
            Init();
            value = Mathf.Clamp(value, 0, bars.Length);
            for (int i = 0; i < bars.Length; i++)
            {
                bars[i].gameObject.SetActive(i < value);
            }
        }

        /// <summary>
        /// Plays the animation of the bar just filled; the trigger is named by the count.
        /// </summary>
        public void SetShootAnim(int count)
        {
            Init();
            anim.SetTrigger(count.ToString());
        }

        public void GoldenRushAnim(bool value)
        {
            Init();
            anim.SetTrigger(value ? "goldenRushOn" : "goldenRushOff");
        }
    }
}
