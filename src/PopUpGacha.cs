/*
 * Counts down until the gacha can be spun again, using the player's last spin date in UTC and the
 * span GachaControl returns. Each enable runs Init, which either hands off at once to GachaControl
 * once the wait is over or starts a one-second timer; disabling stops that timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopUpGacha : MonoBehaviour
{
    GachaControl gacha;
    GameManager gameManager;
    WaitForSeconds wait1s = new WaitForSeconds(1f);
    System.TimeSpan gachaSpan;

    [SerializeField]
    private Text gachaSpanTextH;
    [SerializeField]
    private Text gachaSpanTextM;

    private enum AutoHide
    {
        Remind,
        Skip
    }

    [SerializeField]
    private AutoHide autoHide;

    private void Awake()
    {
        gacha = FindObjectOfType<GachaControl>();
        gameManager = FindObjectOfType<GameManager>();
        gachaSpan = gacha.GetGachaSpan();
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
        var dtNow = System.DateTime.UtcNow;
        var span = dtNow - gameManager.playerData.lastGachaSpinDate;
        // autoHide, set in the inspector, picks which GachaControl handler runs once the span has
        // passed.
        if (span >= gachaSpan)
        {
            switch (autoHide)
            {
                case AutoHide.Remind:
                    gacha.ButtonNo();
                    break;
                case AutoHide.Skip:
                    gacha.ButtonSkipNo();
                    break;
            }
        }
        else
        {
            StartCoroutine(Timer());
        }
    }

    IEnumerator Timer()
    {
        // MaxValue has a positive Seconds component, so the loop body runs at least once.
        var span = System.TimeSpan.MaxValue;
        while (span.Seconds > 0)
        {

            span = gachaSpan - (System.DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate);
            // Under an hour left, the two fields show minutes and seconds, otherwise hours and
            // minutes: 4m 7s shows 04 and 07, 1h 5m 30s shows 01 and 05.
            if (span.Hours == 0)
            {
                gachaSpanTextH.text = CheckZero(span.Minutes);
                gachaSpanTextM.text = CheckZero(span.Seconds);
            }
            else
            {
                gachaSpanTextH.text = CheckZero(span.Hours);
                gachaSpanTextM.text = CheckZero(span.Minutes);
            }
            yield return wait1s;
        }
        // Init decides again whether to hand off or start another timer.
        Init();
    }

    string CheckZero(int value)
    {
        return value >= 10 ? $"{value}" : $"0{value}";
    }
}
