using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Meditation throws and moving between modes, as the host runs them.</summary>
public class MeditationTests
{
    const string Throw = "swipe 540 312 540 1100";   // a moderate straight swipe: one turn, sticks
    const string ThrowBack = "swipe 540 312 542 1100"; // the same, turning the other way
    const string Weak = "swipe 540 312 540 800";     // lands about 80 degrees off: falls
    const string Aside = "swipe 540 312 700 500";    // Trees: low to the side, past the branch to the floor

    /// <summary>First launch, OK on the disclaimer: Meditation play with the knife on the platform.</summary>
    static GameManager Play()
    {
        TestGame.Start();
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false");
        return TestGame.Find<GameManager>();
    }

    static string CurrentText() { return TestGame.Field<Text>(TestGame.Find<GuiManager>(), "currentNumber").text; }

    [Fact]
    public void ThrowThatSticksScoresAPointThatFliesToTheCounter()
    {
        var gm = Play();
        int thrusts = 0, forced = 0, finished = 0;
        EventManager.onKnifeThrusted += (p, n) => thrusts++;
        EventManager.onKnifeForced += () => forced++;
        EventManager.onFinishAnimation += t => finished++;
        Assert.Equal(GameState.GamePlay, gm.gameState);

        TestGame.Run(Throw, "wait 2.7");

        Assert.Equal(1, forced);
        Assert.Equal(1, thrusts);
        Assert.True(finished >= 1);
        Assert.Equal(1, gm.CurrentNumberStat);
        Assert.Equal("1", CurrentText());
        Assert.Equal(GameState.GamePlay, gm.gameState);

        // Destroyed, the flying points leave the game's static events.
        var points = TestGame.Find<PointsControl>();
        Object.Destroy(points.gameObject);
        foreach (string name in new[] { "onFinishAnimation", "onGameOver", "onSwitchMode", "onMenu" })
        {
            var handlers = (System.Delegate)typeof(EventManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(handlers.GetInvocationList(), h => ReferenceEquals(h.Target, points));
        }
    }

    [Fact]
    public void EachFullTurnInTheAirScoresATurnPoint()
    {
        var gm = Play();
        TestGame.Run(Throw, "wait 2.7");
        int turns = 0;
        EventManager.onKnifeTurned += () => turns++;

        TestGame.Run(ThrowBack, "wait 2.7");

        Assert.Equal(1, turns);
        Assert.Equal(3, gm.CurrentNumberStat); // 1 + a turn point + a thrust point
    }

    [Fact]
    public void ThrowThatFallsEndsTheRoundPaysTheSeriesAndKeepsTheRecord()
    {
        var gm = Play();
        gm.playerData.newModsTutor = false; // the record notice waits for the tutorials
        var notify = TestGame.Field<GameObject>(TestGame.Find<GuiManager>(), "newRecordNotify");
        TestGame.Run(Throw, "wait 2.7", ThrowBack, "wait 2.7");
        Assert.Equal(3, gm.CurrentNumberStat);
        int gameOvers = 0;
        EventManager.onGameOver += (ref Collider c) => gameOvers++;

        TestGame.Run(Weak, "wait 0.8");

        Assert.Equal(1, gameOvers);
        Assert.Equal(GameState.GameOver, gm.gameState);
        Assert.Equal(103, gm.Coins);
        Assert.Equal(3, gm.playerData.meditationMaxThrust);
        Assert.Equal("3", TestGame.Field<Text>(TestGame.Find<GuiManager>(), "bestNumber").text);
        Assert.True(notify.activeSelf);

        TestGame.Run("wait 1");
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(0, gm.CurrentNumberStat);

        // A lower series pays out but keeps the record; a throw landing on the handle falls too.
        TestGame.Run(Throw, "wait 2.7", "swipe 540 312 540 935", "wait 1.5");
        Assert.Equal(2, gameOvers);
        Assert.Equal(105, gm.Coins); // the series of 2 (a turn and a stick) is paid
        Assert.Equal(3, gm.playerData.meditationMaxThrust);
    }

    [Fact]
    public void EightSticksStartTheGoldenRushThatDrains()
    {
        var gm = Play();
        for (int i = 0; i < 8; i++) TestGame.Run(i % 2 == 0 ? Throw : ThrowBack, "wait 2.7");
        Assert.True(TestGame.Field<bool>(gm, "inZenCombo"));
        Assert.Equal(2, TestGame.Field<int>(gm, "comboRatio"));
        Assert.Equal(TestGame.Field<Material>(gm, "goldMaterial").name, TestGame.Find<KnifeControl>().GetComponent<Renderer>().material.name);
        var sound = TestGame.Find<SoundController>();
        Assert.NotNull(TestGame.Field<int?>(sound, "goldenRushThemeLink"));
        Assert.Null(TestGame.Field<int?>(sound, "mainThemeLink"));
        int points = gm.CurrentNumberStat;

        TestGame.Run(Throw, "wait 2.7");
        Assert.Equal(points + 4, gm.CurrentNumberStat); // double points for the turn and the stick
        Assert.InRange(TestGame.Field<int>(gm, "ComboBars"), 3, 7);

        TestGame.Run(Weak, "wait 0.8");
        Assert.False(TestGame.Field<bool>(gm, "inZenCombo"));
        Assert.Null(TestGame.Field<int?>(sound, "goldenRushThemeLink"));

        // Thrown, the guitar plays its own theme; the rush takes its place, and main stays off.
        TestGame.Run("wait 1", "call ShopManager.SetNew 65");
        for (int i = 0; i < 8; i++) TestGame.Run(i % 2 == 0 ? Throw : ThrowBack, "wait 2.7");
        Assert.True(TestGame.Field<bool>(gm, "inZenCombo"));
        Assert.NotNull(TestGame.Field<int?>(sound, "goldenRushThemeLink"));
        Assert.Null(TestGame.Field<int?>(sound, "guitarThemeLink"));
        Assert.Null(TestGame.Field<int?>(sound, "mainThemeLink"));
    }

    [Fact]
    public void SmilesFollowTheFailStreak()
    {
        var gm = Play();
        gm.playerData.buyNewKnifeTutor = false; // no faces during the buy-knife tutorial
        Image face = TestGame.Field<Image>(TestGame.Find<GuiManager>(), "smileImage");
        TestGame.Run(Throw, "wait 2.7");
        for (int i = 0; i < 5; i++) TestGame.Run(Weak, "wait 1.5");
        Assert.Contains(face.sprite, TestGame.Field<Sprite[]>(gm, "badSmiles")); // the fifth fail in a row

        TestGame.Run(Throw, "wait 2.7");
        Assert.Contains(face.sprite, TestGame.Field<Sprite[]>(gm, "goodSmiles")); // a stick after five fails

        TestGame.SetField(gm, "smileGameOverCount", 9);
        TestGame.Run(Weak, "wait 1.5");
        Assert.Contains(face.sprite, TestGame.Field<Sprite[]>(gm, "veryBadSmiles")); // the tenth fail in a row
    }

    [Fact]
    public void MovingBetweenModesAndPopUps()
    {
        var gm = Play();
        var gui = TestGame.Find<GuiManager>();
        gm.playerData.swipeTutor = false;
        gm.playerData.newModsTutor = false;
        TestGame.Run(Throw, "wait 2.7");

        // The app paused during play shows the pause pop-up.
        var pause = TestGame.Field<GameObject>(gui, "popUpPause");
        TestGame.Run("pause", "resume");
        Assert.True(pause.activeSelf);
        TestGame.Run("call GuiManager.ButtonPauseOk", "wait 1");

        // A new version and a cloud save found during play wait for a clear menu.
        TestGame.Run("call GameManager.NeedNewVersion", "call GameManager.NeedCloudRestorePopUp");
        Assert.False(TestGame.Field<Transform>(gui, "popUpNewVersion").gameObject.activeSelf);
        TestGame.Run("key escape");
        Assert.Equal(GuiState.Menu, gui.GetCurrentGuiState());
        Assert.Equal(GameState.Menu, gm.gameState);
        Assert.True(TestGame.Field<Transform>(gui, "popUpNewVersion").gameObject.activeSelf);
        Assert.True(TestGame.Field<Transform>(gui, "popUpRestoreCloudSave").gameObject.activeSelf);

        // The mode cycle: Meditation, Endless, Trees, Target; each shows its own best.
        gm.playerData.endlessTotalObjects = 11;
        gm.playerData.treesMaxHeight = 22;
        gm.playerData.targetMaxCombo = 33;
        var modes = new List<GameMode>();
        var bests = new List<string>();
        foreach (var next in new[] { true, true, true, true, false })
        {
            TestGame.Run("call GuiManager.ButtonSwitchMode " + next);
            modes.Add(gm.GetGeneratorMode());
            bests.Add(TestGame.Field<Text>(gui, "bestNumber").text);
        }
        Assert.Equal(new[] { GameMode.Endless, GameMode.Trees, GameMode.Target, GameMode.Meditation, GameMode.Target }, modes);
        Assert.Equal(new[] { "11", "22", "33", gm.playerData.meditationMaxThrust.ToString(), "33" }, bests);

        // Play in Trees; above the revive height a failed throw offers the revive pop-up (its yes
        // is in the Trees test); no ends the round.
        TestGame.Run("call GuiManager.ButtonSwitchMode false", "call GuiManager.ButtonPlay");
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(GameMode.Trees, gm.GetGeneratorMode());
        TestGame.SetField(gm, "treesReviveAvailableHeight", 0);
        var revive = TestGame.Field<Transform>(gui, "popUpReviveToReward").gameObject;
        TestGame.Run(Aside, "wait 7");
        Assert.True(revive.activeSelf);
        TestGame.Run("call GameManager.ButtonReviveNo", "wait 0.5");
        Assert.False(revive.activeSelf);
        Assert.Equal(GameState.GamePlay, gm.gameState);

        // Restart puts the knife back on its spawn point.
        Vector3 start = TestGame.Find<KnifeControl>().transform.position;
        TestGame.Run(Weak, "wait 0.3", "call GuiManager.ButtonRestart");
        Assert.Equal(start, TestGame.Find<KnifeControl>().transform.position);
        Assert.Equal(GameState.GamePlay, gm.gameState);
    }
}
