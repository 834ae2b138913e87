// Stand-in for the ad network wrapper (AdsManager): rewarded videos are always loaded and complete, pausing the app while they play; banners print.
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    private bool rewardedVideoLoaded;
    private Action pendingReward;

    private void Update()
    {
        // A shown video completes one frame later, then the next video loads.
        if (pendingReward != null)
        {
            Action reward = pendingReward;
            pendingReward = null;
            Engine.Send("OnApplicationPause", false);
            reward();
        }
        else if (!rewardedVideoLoaded)
        {
            rewardedVideoLoaded = true;
            FindObjectOfType<GameManager>()?.RewardedVideoLoaded();
        }
    }

    public void CacheBanner()
    {
        Debug.Log("Ads banner cached");
    }

    public void ShowBanner()
    {
        Debug.Log("Ads banner shown");
    }

    public void OffBanner()
    {
        Debug.Log("Ads banner off");
    }

    public bool IsRewardedVideoLoaded()
    {
        return rewardedVideoLoaded;
    }

    public void ShowRewardVideo(Action onComplete, string place)
    {
        Debug.Log("Ads rewarded video " + place);
        rewardedVideoLoaded = false;
        pendingReward = onComplete ?? (() => { });
        // A video covers the app as a device's ad does: the app is paused until it closes.
        Engine.Send("OnApplicationPause", true);
    }
}
