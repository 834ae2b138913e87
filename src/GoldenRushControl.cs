/*
 * Shows the banner on each SetGoldenRush call and hides it after showTime seconds. A call while it
 * is showing restarts the countdown, so the banner stays up showTime after the last call.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Shows the "golden rush" banner for a moment when the rush starts.
    /// </summary>
    public class GoldenRushControl : MonoBehaviour
    {
        [SerializeField]
        private GameObject banner;
        [SerializeField]
        private float showTime = 1.5f;

        private Coroutine hideCoroutine;

        public void SetGoldenRush()
        {
            banner.SetActive(true);
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }
            hideCoroutine = StartCoroutine(Hide());
        }

        private IEnumerator Hide()
        {
            // WaitForSeconds counts scaled time, so with Time.timeScale at zero the banner stays
            // up until time runs again.
            yield return new WaitForSeconds(showTime);
            banner.SetActive(false);
            hideCoroutine = null;
        }
    }
}
