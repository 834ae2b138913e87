/*
 * Turns game events and player actions into achievement unlocks. It updates counters in the
 * GameManager's player data and calls AchivmentsManager.NewAchivment with an index when a counter
 * reaches its threshold. Knife thrust and target events schedule a throw check one frame later,
 * and game over clears the in-a-row counter. A visit counter is bumped five seconds after start
 * and after each resume, and public methods let other scripts report weapons and one-off actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Scripts.Utilities;
using UnityEngine;

public class AchivmentsControl : Singleton<AchivmentsControl>
{
    private AchivmentsManager achivmentsManager;
    private Generator generator;
    private GameManager gameManager;
    private ShopManager shopManager;
    private Coroutine gameVisitsCoroutine;
    private WaitForSeconds wait5s = new WaitForSeconds(5f);

    private void Awake()
    {
        // Singleton init
        AchivmentsControl achivmentsControl = AchivmentsControl.Instance;

        // Collaborators are looked up once here, and every later handler assumes all four exist in
        // the scene.
        achivmentsManager = FindObjectOfType<AchivmentsManager>();
        generator = FindObjectOfType<Generator>();
        gameManager = FindObjectOfType<GameManager>();
        shopManager = FindObjectOfType<ShopManager>();

        // Thrust and target events both go through CheckThrowsPause, so a hit of either kind
        // counts as one throw.
        EventManager.onKnifeThrusted +=
            (pos, newThrust) => { StartCoroutine(CheckThrowsPause()); };
        EventManager.onKnifeTarget += CheckPause;
        EventManager.onGameOver += CheckThrowsReset;
    }

    private void Start()
    {
        gameVisitsCoroutine = StartCoroutine(CheckGameVisit());
    }

    private void OnApplicationPause(bool pause)
    {
        // Stopping the old coroutine before restarting means a resume within five seconds of the
        // last start replaces the pending visit instead of adding a second one.
        if (!pause && gameVisitsCoroutine != null)
        {
            StopCoroutine(gameVisitsCoroutine);
            gameVisitsCoroutine = StartCoroutine(CheckGameVisit());
        }
    }

    private void CheckThrows()
    {
        gameManager.playerData.throws++;
        gameManager.playerData.rowThrows++;

        switch (generator.mode)
        {
            case GameMode.Endless:
                // Endless copies the mode's total-objects stat and the other modes take
                // GetActualNumberStat(), so these fields mirror mode stats rather than counting
                // throws.
                gameManager.playerData.endleesThrows = gameManager.playerData.endlessTotalObjects;
                break;
            case GameMode.Meditation:
                gameManager.playerData.meditationThrows = gameManager.GetActualNumberStat();
                break;
            case GameMode.Trees:
                gameManager.playerData.treesThrows = gameManager.GetActualNumberStat();
                break;
            case GameMode.Target:
                gameManager.playerData.targetThrows = gameManager.GetActualNumberStat();
                break;
        }

        // Exact equality fires each lifetime milestone only on the throw that reaches it. For
        // example, the 50th throw requests achievement 1 once.
        if (gameManager.playerData.throws == 10)
        {
            achivmentsManager.NewAchivment(0);
        }

        else if (gameManager.playerData.throws == 50)
        {
            achivmentsManager.NewAchivment(1);
        }

        else if (gameManager.playerData.throws == 300)
        {
            achivmentsManager.NewAchivment(2);
        }

        else if (gameManager.playerData.throws == 1000)
        {
            achivmentsManager.NewAchivment(3);
        }

        // These checks use >=, so once a mode stat passes its threshold the achievement is
        // requested again on every later throw.
        if (gameManager.playerData.meditationThrows >= 100)
        {
            achivmentsManager.NewAchivment(8);
        }

        if (gameManager.playerData.treesThrows >= 20)
        {
            achivmentsManager.NewAchivment(9);
        }

        if (gameManager.playerData.endleesThrows >= 150)
        {
            achivmentsManager.NewAchivment(10);
        }

        if (gameManager.playerData.targetThrows >= 100)
        {
            achivmentsManager.NewAchivment(11);
        }

        // rowThrows is cleared on game over, so this needs exactly 30 throws with no game over in
        // between.
        if (gameManager.playerData.rowThrows == 30)
        {
            achivmentsManager.NewAchivment(16);
        }
    }

    public void CheckWeapon(int index)
    {
        // These three indices request their achievement on every call, before the ownership check,
        // so an already owned weapon still triggers them.
        if (index == 30)
        {
            achivmentsManager.NewAchivment(12);
        }

        else if (index == 28)
        {
            achivmentsManager.NewAchivment(13);
        }

        else if (index == 27)
        {
            achivmentsManager.NewAchivment(15);
        }

        // Already recorded weapons stop here, which keeps both lists free of duplicates and the
        // counts below meaningful.
        if (gameManager.playerData.allWeapons.Contains(index))
        {
            return;
        }

        if (index < 13)
        {
            gameManager.playerData.basicWeapons.Add(index);
            if (gameManager.playerData.basicWeapons.Count == 11)
            {
                achivmentsManager.NewAchivment(14);
            }
        }

        gameManager.playerData.allWeapons.Add(index);
        // Compares against one less than the shop's weapon count. For example, with 31 weapons it
        // fires when the 30th distinct index is added.
        if (gameManager.playerData.allWeapons.Count == shopManager.AllWeaponsCount() - 1)
        {
            achivmentsManager.NewAchivment(19);
        }
    }

    private IEnumerator CheckThrowsPause()
    {
        // Waiting one frame lets CheckThrows read the stats after the rest of the current frame's
        // handling has run.
        yield return null;
        CheckThrows();
    }

    private void CheckThrowsReset(ref Collider col)
    {
        gameManager.playerData.rowThrows = 0;
    }

    private void CheckPause(ref int points)
    {
        StartCoroutine(CheckThrowsPause());
    }

    private IEnumerator CheckGameVisit()
    {
        yield return wait5s;
        gameManager.playerData.gameVisit++;
        if (gameManager.playerData.gameVisit == 20)
        {
            achivmentsManager.NewAchivment(17);
        }
    }

    public void WinWeapon()
    {
        achivmentsManager.NewAchivment(18);
    }

    public void Rate()
    {
        achivmentsManager.NewAchivment(4);
    }

    public void FaceBook()
    {
        achivmentsManager.NewAchivment(5);
    }

    public void Twitter()
    {
        achivmentsManager.NewAchivment(6);
    }

    public void Instagram()
    {
        achivmentsManager.NewAchivment(7);
    }

    public void SetAchievment(int index)
    {
        achivmentsManager.NewAchivment(index);
    }

    private void SetTestAhivments()
    {
        for (int i = 0; i <= 19; i++)
        {
            achivmentsManager.NewAchivment(i, false);
        }
    }
}
