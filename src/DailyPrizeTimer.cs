/*
 * Shows the countdown to the next daily prize. On each enable, Init hands over to
 * DailyPrizeControl.ReadyToGift once a day or more has passed since dailyPrizeLastDay. Otherwise
 * it runs Timer, which refreshes the hour, minute and second texts of the remaining 24-hour window
 * once a second. Disabling the object stops the countdown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyPrizeTimer : MonoBehaviour
{
    [SerializeField] private Text textH, textM, textS;

    private DailyPrizeControl dailyPrizeControl;
    private PlayerDataU4 playerDataU4;
    private WaitForSeconds wait1s;

    private void Awake()
    {
        dailyPrizeControl = FindObjectOfType<DailyPrizeControl>();
        playerDataU4 = FindObjectOfType<GameManager>().playerDataU4;
        wait1s = new WaitForSeconds(1f);
    }

    private void OnEnable()
    {
        Init();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Init()
    {
        var now = DateTime.UtcNow;
        double diff = ((now - (DateTime)playerDataU4.dailyPrizeLastDay).TotalDays);
        if (diff >= 1)
        {
            dailyPrizeControl.ReadyToGift();
        }
        else
        {
            StartCoroutine(Timer());
        }
    }

    private IEnumerator Timer()
    {
        // MaxValue has a nonzero Seconds part, so the loop body runs at least once.
        TimeSpan result = TimeSpan.MaxValue;
        // The loop tests only the Seconds component, then calls Init again, which either opens the
        // prize or restarts the countdown.
        while (result.Seconds > 0)
        {
            TimeSpan totalTimeSpan = new TimeSpan(24, 0, 0);
            var diff = DateTime.UtcNow - (DateTime)playerDataU4.dailyPrizeLastDay;
            result = totalTimeSpan - diff;
            textH.text = CheckZero(result.Hours);
            textM.text = CheckZero(result.Minutes);
            textS.text = CheckZero(result.Seconds);
            yield return wait1s;
        }
        Init();
    }

    /// <summary>
    /// Pads values to two digits, so 7 becomes "07" and 12 stays "12".
    /// </summary>
    private string CheckZero(int value)
    {
        return value >= 10 ? string.Format("{0}", value) :
            string.Format("0{0}", value);
    }
}
