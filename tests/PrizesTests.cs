using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;

/// <summary>
/// Daily prize, gacha and achievements (jobs 9, 10, 11).
/// </summary>
public class PrizesTests
{
    static GameManager Gm { get { return TestGame.Find<GameManager>(); } }
    static GuiManager Gui { get { return TestGame.Find<GuiManager>(); } }
    static DailyPrizeItems Days { get { return (DailyPrizeItems)Resources.Load("DailyPrize/DailyPrizeItems"); } }
    static AchivmentsItems Achs { get { return (AchivmentsItems)Resources.Load("Achivments/AchivmentsItems"); } }

    /// <summary>A returning player: the tutorials are over.</summary>
    static void StartReturning()
    {
        TestGame.Start();
        Gm.playerData.swipeTutor = false;
    }

    /// <summary>The game's dates are real time: frames run until that much real time has passed.</summary>
    static void WaitReal(double seconds)
    {
        var sw = Stopwatch.StartNew();
        while (sw.Elapsed.TotalSeconds < seconds) TestGame.Run("wait 0.5");
    }

    [Fact]
    public void DailyPrizePaysCoinsThenGivesKnife()
    {
        // The start gives the app focus: a returning player's launch offers the prize.
        string dir = TestGame.Start();
        Gm.playerData.swipeTutor = false;
        TestGame.Run("quit");
        TestGame.Relaunch(dir);
        Assert.Equal(GuiState.DailyPrize, Gui.GetCurrentGuiState());
        Assert.Equal("Today", Days[0].statusText.text);

        TestGame.Run("call DailyPrizeControl.ButtonCollectGift", "call DailyPrizeControl.ButtonGetGift", "wait 0.5");
        Assert.Equal(100, Gm.playerData.coins);
        TestGame.Run("wait 3");
        Assert.Equal(200, Gm.playerData.coins);
        Assert.Equal(1, Gm.playerDataU4.dailyPrizeDay);
        Assert.Equal(GuiState.Menu, Gui.GetCurrentGuiState());

        // The claim saved a day earlier: the next launch offers slot 2, knife 60; the shop opens on it, selected.
        Gm.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddDays(-1);
        TestGame.Run("quit");
        TestGame.Relaunch(dir);
        TestGame.Run("call DailyPrizeControl.ButtonCollectGift", "call DailyPrizeControl.ButtonGetGift", "wait 1");
        Assert.Equal(ItemState.Selected, TestGame.Field<ShopItems>(TestGame.Find<ShopManager>(), "shopData")[60].state);
        Assert.Equal(GuiState.Weapons, Gui.GetCurrentGuiState());
        Assert.Equal(2, Gm.playerDataU4.dailyPrizeDay);
        Assert.Equal(AchivmentState.Open, Achs[18].state);

        // The view of the last gift: claimed, with the timer.
        TestGame.Run("call GuiManager.ButtonHome", "call GuiManager.ButtonViewDailyPrize");
        Assert.Equal("Claimed", Days[1].statusText.text);
        Assert.Equal("23", TestGame.Field<GameObject>(TestGame.Find<DailyPrizeControl>(), "timerGo").transform.Find("H").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void DailyPrizeCycleTimerAndReset()
    {
        // Not during the swipe tutorial.
        TestGame.Start();
        TestGame.Run("focus on");
        Assert.Equal(GuiState.Menu, Gui.GetCurrentGuiState());
        Gm.playerData.swipeTutor = false;
        // Day 9: slot 2 of the second round; the knife slot pays coins after the first cycle,
        // later slots are labelled from day 11.
        Gm.playerDataU4.dailyPrizeDay = 9;
        TestGame.Run("focus on");
        Assert.Equal("Claimed", Days[1].statusText.text);
        Assert.Equal("Today", Days[2].statusText.text);
        Assert.Equal("Day 11", Days[3].statusText.text);
        var today = TestGame.Find<DailyPrizeControl>().GetCurDayGiftType();
        Assert.Equal(PrizeType.Money, today.curDayGiftType);
        Assert.Equal(Days[2].moneyAmount, today.coinsAmount);

        // The timer of the view reopens the claim screen when the day runs out.
        TestGame.Run("call GuiManager.ButtonHome");
        Gm.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddDays(-1).AddSeconds(4);
        TestGame.Run("call GuiManager.ButtonViewDailyPrize");
        Assert.Equal("Claimed", Days[1].statusText.text);
        Assert.Equal("Day 10", Days[2].statusText.text);
        WaitReal(5);
        Assert.Equal(GuiState.DailyPrize, Gui.GetCurrentGuiState());
        Assert.Equal("Today", Days[2].statusText.text);

        // A claim date two days ahead resets the cycle; one day ahead does not.
        TestGame.Run("call GuiManager.ButtonHome");
        Gm.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddDays(1.5);
        TestGame.Run("focus on");
        Assert.Equal(9, Gm.playerDataU4.dailyPrizeDay);
        Assert.Equal(GuiState.Menu, Gui.GetCurrentGuiState());
        Gm.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddDays(2.5);
        TestGame.Run("focus on");
        Assert.Equal(0, Gm.playerDataU4.dailyPrizeDay);
        Assert.Equal("Today", Days[0].statusText.text);
    }

    [Fact]
    public void GachaCountdownReminderAndSkip()
    {
        StartReturning();
        var gacha = TestGame.Find<GachaControl>();
        Assert.True(TestGame.Field<GameObject>(gacha, "readyMark").activeSelf);

        Gm.playerData.lastGachaSpinDate = DateTime.UtcNow.AddHours(-4);
        TestGame.Run("call GuiManager.ButtonPlay", "call GuiManager.ButtonHome", "wait 1");
        Assert.False(TestGame.Field<GameObject>(gacha, "readyMark").activeSelf);
        Assert.StartsWith("01:59:", TestGame.Field<UnityEngine.UI.Text>(gacha, "counterText").text);

        // Just after a video there is none loaded: the reminder pop-up; declining schedules it.
        TestGame.Run("call GoldenShopControl.GetCoinsButton", "call GachaControl.ButtonGacha");
        var remind = TestGame.Field<GameObject>(gacha, "popUpRemind");
        Assert.True(remind.activeSelf);
        Assert.Equal("01", remind.transform.Find("SpanH").GetComponent<UnityEngine.UI.Text>().text);
        TestGame.Run("call GachaControl.ButtonNo", "wait 1");
        Assert.False(remind.activeSelf);
        var note = LocalNotification.Notifications[0];
        Assert.InRange(note.delay, 7100, 7200);
        Assert.Contains(note.message, new[] { "Your free spin is ready!", "Come back and win a new weapon!", "A free prize is waiting for you!" });

        // The next video loaded: the skip pop-up; its video makes the spin free.
        TestGame.Run("call GachaControl.ButtonGacha");
        Assert.True(TestGame.Field<UnityEngine.UI.Button>(gacha, "skipButtonYes").interactable);
        TestGame.Run("call GachaControl.ButtonSkipYes", "wait 1");
        Assert.False(TestGame.Field<GameObject>(gacha, "popUpSkip").activeSelf);
        Assert.True(TestGame.Field<GameObject>(gacha, "readyMark").activeSelf);

        // Leaving the menu stops the counter.
        Gm.playerData.lastGachaSpinDate = DateTime.UtcNow.AddHours(-4);
        TestGame.Run("call GuiManager.ButtonPlay", "call GuiManager.ButtonHome");
        Assert.NotNull(TestGame.Field<Coroutine>(gacha, "counter"));
        TestGame.Run("call GuiManager.ButtonPlay");
        Assert.Null(TestGame.Field<Coroutine>(gacha, "counter"));

        // An open pop-up whose wait runs out closes itself.
        Gm.playerData.lastGachaSpinDate = DateTime.UtcNow.AddHours(-6).AddSeconds(4);
        TestGame.Run("call GachaControl.ButtonGacha");
        Assert.True(TestGame.Field<GameObject>(gacha, "popUpSkip").activeSelf);
        WaitReal(5);
        Assert.False(TestGame.Field<GameObject>(gacha, "popUpSkip").activeSelf);
    }

    [Fact]
    public void AchievementsUnlockQueuePayAndSurvive()
    {
        StartReturning();
        string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        TestGame.Run("call GuiManager.ButtonRate", "call GuiManager.ButtonFaceBook", "wait 0.1");
        Assert.Equal("Rate the game", TestGame.Field<UnityEngine.UI.Text>(TestGame.Find<TextNotificationManager>(), "notificationText").text);
        Assert.Equal("sign", TestGame.Field<Animator>(Gui, "signAchivmentsAnim").currentStateName);
        Assert.Equal(AchivmentState.Open, Achs[4].state);
        Assert.Equal(AchivmentState.Open, Achs[5].state);

        TestGame.Run("call GuiManager.ButtonAchivments", "wait 0.5");
        var pop = GameObject.Find("PopUpAchivments");
        Assert.NotNull(pop);
        TestGame.Run("call AchivmentsManager.RewardButton", "wait 1");
        Assert.Equal(300, Gm.playerData.coins);
        Assert.Equal(AchivmentState.Rewarded, Achs[4].state);
        Assert.True(pop.activeSelf);
        TestGame.Run("call AchivmentsManager.RewardButton", "wait 1");
        Assert.Equal(500, Gm.playerData.coins);
        Assert.False(pop.activeSelf);
        Assert.Equal("signNone", TestGame.Field<Animator>(Gui, "signAchivmentsAnim").currentStateName);

        TestGame.Relaunch(dir);
        Assert.Equal(AchivmentState.Rewarded, Achs[5].state);
        Assert.Equal(AchivmentState.Closed, Achs[6].state);

        // A save made before the last achievements were added holds fewer states; an unlock still saves.
        Gm.playerData.achivmentStates.RemoveRange(3, Gm.playerData.achivmentStates.Count - 3);
        Gm.SavePlayerData();
        TestGame.Relaunch(dir);
        TestGame.Run("call GuiManager.ButtonFaceBook", "wait 0.1");
        TestGame.Relaunch(dir);
        Assert.Equal(AchivmentState.Open, Achs[5].state);
        Assert.Equal(Achs.Length, Gm.playerData.achivmentStates.Count);
    }

    [Fact]
    public void ThrowAndVisitMilestonesFireAtExactCounts()
    {
        TestGame.Start();
        Gm.playerData.gameVisit = 19;
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "wait 1");
        Gm.playerData.throws = 49;
        Gm.playerData.rowThrows = 29;
        TestGame.Run("swipe 540 312 540 1100", "wait 3");
        Assert.Equal(50, Gm.playerData.throws);
        Assert.Equal(AchivmentState.Closed, Achs[0].state);
        Assert.Equal(AchivmentState.Open, Achs[1].state);
        Assert.Equal(AchivmentState.Open, Achs[16].state);
        TestGame.Run("wait 1");
        Assert.Equal(20, Gm.playerData.gameVisit);
        Assert.Equal(AchivmentState.Open, Achs[17].state);
    }
}
