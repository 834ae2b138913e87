/*
 * Collects session statistics for Unity Analytics from several sources: event handlers count hits,
 * fails and per-mode play time, other scripts report turn and combo stats, attempts and logo taps,
 * and public methods send one-off button and shop events. Init must be called first, since it
 * zeroes the counters, subscribes to the EventManager events and finds the GameManager. When the
 * application loses focus, the accumulated reports are sent as custom events and most counters
 * reset, so each report covers the period since the previous focus loss. When sendAnalitycs is
 * off, every send returns early and the counters keep accumulating.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Firebase.Analytics;
using Scripts.Utilities;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// Inspector switch that gates every Analytics.CustomEvent call in this class.
    /// </summary>
    [SerializeField] bool sendAnalitycs;

    private GameManager gameManager;

    /// <summary>
    /// Times are Time.time values in seconds. checkTime marks when the current mode span started,
    /// and sessionTime marks when the current session report period started.
    /// </summary>
    private float sessionTime;
    private float zenTime;
    private float cabinTime;
    private float sequoiaTime;
    private float targetTime;
    private float checkTime;
    private int minimized;
    private int comboX2;
    private int comboX3;
    private int turnX1;
    private int turnX2;
    private int turnX3;
    private int thrusts;
    private int fails;
    private int targetAllAttempts;
    private bool logoTap;

    public void Init()
    {
        sessionTime = 0f;
        zenTime = 0f;
        cabinTime = 0f;
        sequoiaTime = 0f;
        targetTime = 0f;
        checkTime = 0f;

        minimized = 0;
        comboX2 = 0;
        comboX3 = 0;
        turnX1 = 0;
        turnX2 = 0;
        turnX3 = 0;
        targetAllAttempts = 0;

        thrusts = 0;
        fails = 0;

        logoTap = false;

        EventManager.onSwitchMode += SwitchModeEvent;
        EventManager.onMenu += MenuEvent;
        EventManager.onGamePlay += GamePlay;
        EventManager.onKnifeTarget += CheckTarget;
        EventManager.onKnifeThrusted += CheckThrow;
        EventManager.onGameOver += CheckFail;
        gameManager = FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// Codes 1 to 3 increment turnX1 to turnX3, and codes 4 and 5 increment comboX2 and comboX3.
    /// Any other value is ignored.
    /// </summary>
    public void SetTurnComboStats(ref int stat)
    {
        switch (stat)
        {
            case 1:
                turnX1++;
                break;
            case 2:
                turnX2++;
                break;
            case 3:
                turnX3++;
                break;
            case 4:
                comboX2++;
                break;
            case 5:
                comboX3++;
                break;
        }
    }

    public void SetTargetCompleteAllAttempts()
    {
        targetAllAttempts++;
    }

    public void SetLogoTap()
    {
        logoTap = true;
    }

    private void MenuEvent()
    {
        SwitchMode(false);
    }

    private void SwitchModeEvent(bool next)
    {
        SwitchMode(true);
    }

    /// <summary>
    /// Credits the time since checkTime to one bucket chosen by the generator's current mode, then
    /// restarts the clock. With prev false (menu), the mode's own bucket is used, matching the
    /// PersonalStats labels: Endless is Cabin, Meditation is Zen, Trees is Sequoia and Target is
    /// Target. With prev true (mode switch), another mode's bucket is used. For example, if the
    /// current mode is Endless and 12 s have elapsed, zenTime grows by 12.
    /// </summary>
    private void SwitchMode(bool prev)
    {
        GameMode mode = gameManager.GetGeneratorMode();

        switch (mode)
        {
            case GameMode.Endless:
                if (prev)
                {
                    zenTime += Time.time - checkTime;
                }
                else
                {
                    cabinTime += Time.time - checkTime;
                }
                break;
            case GameMode.Meditation:
                if (prev)
                {
                    targetTime += Time.time - checkTime;
                }
                else
                {
                    zenTime += Time.time - checkTime;
                }
                break;
            case GameMode.Trees:
                if (prev)
                {
                    cabinTime += Time.time - checkTime;
                }
                else
                {
                    sequoiaTime += Time.time - checkTime;
                }
                break;
            case GameMode.Target:
                if (prev)
                {
                    sequoiaTime += Time.time - checkTime;
                }
                else
                {
                    targetTime += Time.time - checkTime;
                }
                break;
        }
        // Resetting here keeps a later switch or menu event from crediting the same span twice.
        checkTime = Time.time;
    }

     private void OnApplicationFocus(bool focus)
     {
        // This is the only place in this class where the accumulated reports are sent, so a run
        // that never loses focus sends none of them.
        if (!focus)
        {
            SessionTimeEvent();
            ModeTimeEvent();
            TurnComboStatsEvent();
            TargetCompleteAllAttemptsEvent();
            PersonalStatsEvent();
            HitsAndFailsEvent();
            LogoEvent();
        }
     }

     private void GamePlay()
     {
        // Starting play resets the mode clock, so time spent in menus before this is not credited
        // to any mode.
        checkTime = Time.time;
     }

     /// <summary>
     /// Thrusts and target hits both count as hits in HitsAndFailsEvent.
     /// </summary>
     private void CheckThrow(Vector3 pos, bool newThrust)
     {
        thrusts++;
     }
     private void CheckTarget(ref int points)
     {
         thrusts++;
     }

     private void CheckFail(ref Collider col)
     {
        fails++;
     }

     private void HitsAndFailsEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "HitsAndFails";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Hits", thrusts);
        inParameters.Add("Fails", fails);
        Analytics.CustomEvent(inName, inParameters);

        thrusts = 0;
        fails = 0;
     }

    /// <summary>
    /// Sends lifetime values from the player data and resets nothing.
    /// </summary>
    private void PersonalStatsEvent()
    {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "PersonalStats";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Coins", gameManager.playerData.coins);
        inParameters.Add("GachaOpen", gameManager.playerData.gachaOpenCount);
        inParameters.Add("Win knifes", gameManager.playerData.gachaWeaponsCount);
        inParameters.Add("Zen record", gameManager.playerData.meditationMaxThrust);
        inParameters.Add("Cabin record", gameManager.playerData.endlessTotalObjects);
        inParameters.Add("Sequoia record", gameManager.playerData.treesMaxHeight);
        inParameters.Add("Target record", gameManager.playerData.targetMaxCombo);
        Analytics.CustomEvent(inName, inParameters);
    }

     private void SessionTimeEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }

        // Rounds the seconds since the last report. For example, Time.time 95.6 with sessionTime
        // 20 sends 76, and sessionTime then moves up so the next report covers only the new
        // period.
        float value = Mathf.Round(Time.time - sessionTime);
        sessionTime = Time.time;

        string inName = "SessionTime";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Total time", value);
        inParameters.Add("Minimized count", minimized);
        Analytics.CustomEvent(inName, inParameters);

        // minimized is sent before it is incremented, so the first report after Init sends 0 and
        // the second sends 1.
        minimized++;
     }

     private void TurnComboStatsEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "TurnComboStats";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Turn X1", turnX1);
        inParameters.Add("Turn X2", turnX2);
        inParameters.Add("Turn X3", turnX3);
        inParameters.Add("Combo X2", comboX2);
        inParameters.Add("Combo X3", comboX3);
        Analytics.CustomEvent(inName, inParameters);

        // These counters restart after each send, so every report covers only the period since the
        // previous one.
        comboX2 = 0; 
        comboX3 = 0;
        turnX1 = 0;
        turnX2 = 0;
        turnX3 = 0;
     }

     private void TargetCompleteAllAttemptsEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "TargetCompleteAllAttempts";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("AllAttempts", targetAllAttempts);
        Analytics.CustomEvent(inName, inParameters);

        targetAllAttempts = 0;
     }

     private void ModeTimeEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "ModeTime";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Zen", zenTime);
        inParameters.Add("Cabin", cabinTime);
        inParameters.Add("Sequoia", sequoiaTime);
        inParameters.Add("Target", targetTime);
        Analytics.CustomEvent(inName, inParameters);

        // The mode times are cleared here but checkTime is kept, so time already running in the
        // current mode carries into the next report.
        zenTime = 0f;
        cabinTime = 0f;
        sequoiaTime = 0f;
        targetTime = 0f;
     }

     public void BuyKnifeEvent(string name)
     {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "BuyKnife";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Knife name", name);
        Analytics.CustomEvent(inName, inParameters);
     }

     public void RewardEvent(string name)
     {
        if (!sendAnalitycs)
        {
            return;
        }
        
        string inName = "AchievementRewarded";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Achievement description", name);
        Analytics.CustomEvent(inName, inParameters);
     }

     public void NoAdsEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }
        
        Analytics.CustomEvent("NoAdsButton");
     }

     public void ShareButtonEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }
        
        Analytics.CustomEvent("ShareButton");
     }

     public void LeadersButtonEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }
        
        Analytics.CustomEvent("LeadersButton");
     }

     public void SelectKnifeEvent(string name)
     {
        if (!sendAnalitycs)
        {
            return;
        }

        string inName = "SelectKnife";
        var inParameters = new Dictionary<string, object>();
        inParameters.Add("Knife name", name);
        Analytics.CustomEvent(inName, inParameters);
     }

     public void BeesEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }
        
        Analytics.CustomEvent("BeesFall");
     }

     private void LogoEvent()
     {
        if (!sendAnalitycs)
        {
            return;
        }

        // The flag is cleared after every focus loss whether or not it was set, so each report
        // tells whether a tap happened in that period.
        if (logoTap)
        {
            Analytics.CustomEvent("LogoTapTapTap");
        }

        logoTap = false;
     }
}
