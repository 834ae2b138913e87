/*
 * Shows the time left before another reward video may be watched, as zero-padded hours, minutes
 * and seconds. It works from the last watch time and the cooldown minutes stored in player data.
 * On enable, it either tells the GUI manager the cooldown is over or starts a coroutine that
 * refreshes the text every second and checks again when the loop ends. Disabling the object stops
 * that coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoolDownTimer : MonoBehaviour
{
    [SerializeField]
    private Text textH;
    [SerializeField]
    private Text textM;
    [SerializeField]
    private Text textS;
    private GuiManager guiManager;
    private PlayerDataU2 playerDataU2;
    private WaitForSeconds wait1s;

    private void Awake()
    {
        guiManager = FindObjectOfType<GuiManager>();
        playerDataU2 = FindObjectOfType<GameManager>().playerDataU2;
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
        var dateTime = System.DateTime.UtcNow;
        double elapsedMinutes = (dateTime - (System.DateTime)playerDataU2.lastRewardVideoWatching).TotalMinutes;
        if (elapsedMinutes >= playerDataU2.nextRewardVideoWatchingMinutes)
        {
            guiManager.ButtonWatchingVideoCDOk();
        }
        else
        {
            StartCoroutine(Timer());
        }
    }

    private IEnumerator Timer()
    {
        var timeSpan = System.TimeSpan.MaxValue;
        // MaxValue has a nonzero seconds field, so the loop always runs once. It ends whenever the
        // seconds field reaches zero, for example at 1:05:00 left, and Init then restarts the
        // timer if the cooldown has not yet elapsed.
        while (timeSpan.Seconds > 0)
        {
            // Rebuilt every tick from the stored minutes, so 90 minutes becomes 1 hour 30 minutes.
            var cooldown = new System.TimeSpan(playerDataU2.nextRewardVideoWatchingMinutes / 60,
                playerDataU2.nextRewardVideoWatchingMinutes % 60, 0);
            timeSpan = cooldown - (System.DateTime.UtcNow - (System.DateTime)playerDataU2.lastRewardVideoWatching);
            textH.text = CheckZero(timeSpan.Hours);
            textM.text = CheckZero(timeSpan.Minutes);
            textS.text = CheckZero(timeSpan.Seconds);
            yield return wait1s;
        }
        Init();
    }

    private string CheckZero(int value)
    {
        // Pads single digits, so 7 becomes "07" and 12 stays "12".
        return value >= 10 ? $"{value}" : $"0{value}";
    }
}
