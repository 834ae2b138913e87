using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free gacha spin on the menu: a spin is free once per span since the last one. Until then
/// the menu shows the countdown, and the pop-ups offer a reminder notification or skipping the
/// wait with a video.
/// </summary>
public class GachaControl : MonoBehaviour
{
    [SerializeField]
    private float spanHours = 6f;

    [SerializeField]
    private Text counterText;
    [SerializeField]
    private GameObject readyMark;
    [SerializeField]
    private GameObject popUpRemind;
    [SerializeField]
    private GameObject popUpSkip;
    [SerializeField]
    private Button skipButtonYes;

    private GameManager gameManager;
    private PushNotificationManager pushNotificationManager;
    private Coroutine counter;
    private WaitForSeconds wait1s = new WaitForSeconds(1f);

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        pushNotificationManager = FindObjectOfType<PushNotificationManager>();
    }

    private void OnDisable()
    {
        counter = null;
    }

    public TimeSpan GetGachaSpan()
    {
        return TimeSpan.FromHours(spanHours);
    }

    private TimeSpan GetTimeLeft()
    {
        return GetGachaSpan() - (DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate);
    }

    /// <summary>
    /// Shows on the menu whether the free spin is ready, else runs the countdown.
    /// </summary>
    public void Init()
    {
        StopCounter();
        bool ready = GetTimeLeft() <= TimeSpan.Zero;
        readyMark.SetActive(ready);
        counterText.text = string.Empty;
        if (!ready && gameObject.activeInHierarchy)
        {
            counter = StartCoroutine(Counter());
        }
    }

    public void StopCounter()
    {
        if (counter != null)
        {
            StopCoroutine(counter);
            counter = null;
        }
    }

    private IEnumerator Counter()
    {
        var left = GetTimeLeft();
        while (left > TimeSpan.Zero)
        {
            counterText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
            yield return wait1s;
            left = GetTimeLeft();
        }
        counter = null;
        Init();
    }

    /// <summary>
    /// The gacha button while the spin is not free yet: the skip pop-up when a video is ready,
    /// else the reminder pop-up. (The spin itself is not among the game's scripts.)
    /// </summary>
    public void ButtonGacha()
    {
        if (GetTimeLeft() <= TimeSpan.Zero)
        {
            return;
        }
        skipButtonYes.interactable = gameManager.IsRewardedVideoLoaded();
        (skipButtonYes.interactable ? popUpSkip : popUpRemind).SetActive(true);
        SoundManager.Play("guiTap");
    }

    /// <summary>
    /// Declines for now: the reminder notification is set for when the spin is free, and the pop-up closes.
    /// </summary>
    public void ButtonNo()
    {
        var left = GetTimeLeft();
        if (left > TimeSpan.Zero)
        {
            pushNotificationManager.GachaShedule(left);
        }
        ClosePopUp(popUpRemind);
    }

    public void ButtonSkipNo()
    {
        ClosePopUp(popUpSkip);
    }

    /// <summary>
    /// Watches a video to make the spin free now, then closes the skip pop-up.
    /// </summary>
    public void ButtonSkipYes()
    {
        if (!gameManager.IsRewardedVideoLoaded())
        {
            return;
        }
        skipButtonYes.interactable = false;
        gameManager.ShowRewardedVideo(() =>
        {
            gameManager.playerData.lastGachaSpinDate = DateTime.UtcNow - GetGachaSpan();
            Init();
            ButtonSkipNo();
        }, "GachaSkip");
    }

    /// <summary>
    /// A rewarded video has loaded, so the wait can be skipped.
    /// </summary>
    public void SetSkipButtonYes()
    {
        skipButtonYes.interactable = true;
    }

    private void ClosePopUp(GameObject popUp)
    {
        if (!popUp.activeSelf)
        {
            return;
        }
        // The exit state's DisablePopUpGachaWindow hides the pop-up when the animation ends.
        var anim = popUp.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetTrigger("exit");
        }
        else
        {
            popUp.SetActive(false);
        }
    }
}
