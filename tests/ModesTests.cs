using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Endless, Trees and Target played from the menu. The field's random layout is seeded when play
/// starts, so the swipes below land where they did when they were chosen.
/// </summary>
public class ModesTests
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    static void Play(int nextModes)
    {
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "wait 1");
        for (int i = 0; i < nextModes; i++) TestGame.Run("call GuiManager.ButtonSwitchMode true");
        Random.InitState(1);
        // The first throw of a new profile is the tutorial's straight-up one.
        TestGame.Run("call GuiManager.ButtonPlay", "wait 1", "swipe 540 312 540 1100", "wait 2");
    }

    static string Shown(string name)
    {
        foreach (Component c in SceneBuilder.AllComponents())
            if (c is Text && c.gameObject.name == name && c.gameObject.activeInHierarchy) return ((Text)c).text;
        return null;
    }

    [Fact]
    public void EndlessStickCountsPlatformsAndTheLayoutComesBack()
    {
        string dir = TestGame.Start();
        Play(1);
        TestGame.Run("swipe 540 312 625 900", "wait 2");

        var gm = TestGame.Find<GameManager>();
        var gen = TestGame.Find<Generator>();
        Assert.Equal(GameMode.Endless, gen.mode);
        Assert.Equal(1, gen.GetThrustRange());
        Assert.Equal(1, gm.playerData.endlessTotalObjects);
        Assert.Equal("1", Shown("BestNumber"));
        float x = gm.GetKnifePositionX();
        Assert.True(x > 5, "the knife stuck in the next platform");

        // Past the first tutorial (a profile still in it starts over on each launch).
        gm.playerData.swipeTutor = false;
        TestGame.Run("call GuiManager.ButtonHome", "quit");
        TestGame.Relaunch(dir);
        TestGame.Run("call GuiManager.ButtonSwitchMode true", "call GuiManager.ButtonPlay", "wait 1");

        gm = TestGame.Find<GameManager>();
        gen = TestGame.Find<Generator>();
        Assert.Equal(1, gm.playerData.endlessTotalObjects);
        Assert.Equal(15f, gm.GetKnifePositionX(), 0);
        Assert.Equal("EndlessPlatform2", TestGame.Field<Transform>(gen, "lastEndlessThrustedPlatform").name);
        Assert.Contains(TestGame.Field<List<Transform>>(gen, "activePoolEndless"), t => t.name == "EndlessPlatform4" && t.position.x == 44f);
    }

    [Fact]
    public void EndlessThrustRangeTvRewardAndGoldenBag()
    {
        TestGame.Start();
        Play(1);
        var gm = TestGame.Find<GameManager>();
        var gen = TestGame.Find<Generator>();
        Transform endless = TestGame.Field<Transform>(gen, "endless");
        Transform tv = TestGame.Field<Transform>(gen, "endlessTv");
        Transform bag = TestGame.Field<Transform>(gen, "endlessGoldenBag");

        // A short throw falls on the floor, the grass; nothing counts and the knife starts over.
        int played = AudioSource.playedClips.Count;
        TestGame.Run("swipe 540 312 580 900", "wait 4");
        Assert.Equal(-10f, gm.GetKnifePositionX(), 0);
        Assert.Equal(0, gm.playerData.endlessTotalObjects);
        Assert.Contains(AudioSource.playedClips.Skip(played), c => c.EndsWith("FailGrass"));

        // A stick two platforms ahead counts both, not the stuff, coins and obstacles between them.
        TestGame.Run("swipe 540 312 620 912", "wait 4", "swipe 540 312 630 1062", "wait 4");
        Assert.Equal("EndlessPlatform8", TestGame.Field<Transform>(gen, "lastEndlessThrustedPlatform").name);
        Assert.Equal(2, gen.GetThrustRange());
        Assert.Equal(3, gen.GetDistanceToGoldenBug());
        Assert.Equal(3, gm.playerData.endlessTotalObjects);

        // Platforms keep coming ahead of the knife; the seventh after the start is the TV, which
        // offers a video, and a stick in it plays the video, which pays 30 coins.
        TestGame.Run("swipe 540 312 590 1037", "wait 4", "swipe 540 312 580 1062", "wait 4", "swipe 540 312 580 1062", "wait 4");
        Assert.True(tv.GetChild(0).gameObject.activeInHierarchy);
        TestGame.Run("swipe 540 312 570 1062", "wait 4");
        Assert.Same(tv, TestGame.Field<Transform>(gen, "lastEndlessThrustedPlatform"));
        Assert.Equal(130, gm.Coins);

        // Past ten generated, the next platform holds the golden bag.
        Assert.True(TestGame.Field<int>(gen, "genCountEndless") > 10);
        Assert.True(bag.gameObject.activeSelf);
        Assert.Same(endless, bag.parent.parent);

        // Collecting it takes one repeat (10) off the count and wraps the rest.
        FieldInfo count = typeof(Generator).GetField("endlessThrustCountFromGoldenBag", Any);
        count.SetValue(gen, 23);
        gen.SpawnGoldenBag(true);
        Assert.Equal(3, gen.GetDistanceToGoldenBug());
        count.SetValue(gen, 10);
        gen.SpawnGoldenBag(true);
        Assert.Equal(0, gen.GetDistanceToGoldenBug());
    }

    [Fact]
    public void TreesClimbDroneAndRevive()
    {
        TestGame.Start();
        Play(2);
        TestGame.Run("swipe 540 312 610 670", "wait 2.5", "swipe 540 312 380 680", "wait 2.5");

        var gm = TestGame.Find<GameManager>();
        Assert.Equal(GameMode.Trees, gm.GetGeneratorMode());
        float y = gm.GetKnifePositionY();
        Assert.True(y > 60, "climbed two trunks");
        Assert.Equal((int)y / 30, gm.CurrentNumberStat);
        Assert.Equal(y / 30, gm.TreesFlagHeight, 1);

        // A tap sends the drone; the knife thrown up into its chest takes the coins, then falls.
        TestGame.Run("tap 540 900", "wait 1.5", "swipe 540 312 540 607", "wait 0.6");
        Assert.Equal(110, gm.Coins);
        TestGame.Run("wait 2");
        Assert.Equal(2, (int)gm.playerData.treesMaxHeight);

        // Above the revive height a fall offers a revive by video, three times in a round.
        var popUp = TestGame.Field<Transform>(TestGame.Find<GuiManager>(), "popUpReviveToReward").gameObject;
        for (int i = 0; i < 3; i++)
        {
            if (i > 0) TestGame.Run("swipe 540 312 540 607", "wait 2.5");
            Assert.True(popUp.activeSelf);
            TestGame.Run("call GameManager.ButtonReviveYes", "wait 0.5");
            Assert.Equal(GameState.GamePlay, gm.gameState);
            Assert.Equal(y, gm.GetKnifePositionY(), 1);
        }
        // The videos' pauses took the lock: past the swipe tutorial, the next pause in play shows the pause pop-up.
        gm.playerData.swipeTutor = false;
        TestGame.Run("pause", "resume");
        Assert.True(TestGame.Field<GameObject>(TestGame.Find<GuiManager>(), "popUpPause").activeSelf);
        TestGame.Run("call GuiManager.ButtonPauseOk", "wait 1");
        TestGame.Run("swipe 540 312 540 607", "wait 2.5");
        Assert.Equal(10f, gm.GetKnifePositionY(), 1);
        Assert.Equal(0, gm.CurrentNumberStat);
        // The new round shows the flag at the best height.
        var flag = TestGame.Field<Transform>(TestGame.Find<Generator>(), "treesFlag");
        Assert.True(flag.gameObject.activeSelf);
        Assert.Equal("2", flag.GetComponentInChildren<TextMesh>().text);
    }

    [Fact]
    public void TargetEightHitsDropTheChestAndAMissEndsTheRound()
    {
        TestGame.Start();
        Play(3);
        TestGame.Run("wait 0.5");
        var gm = TestGame.Find<GameManager>();
        Assert.Equal(GameMode.Target, gm.GetGeneratorMode());
        var board = TestGame.Find<TargetControl>().transform;
        var chest = TestGame.Find<TargetChestControl>();
        var bars = TestGame.Field<Transform[]>(TestGame.Find<TargetChestCounterControl>(), "bars");
        var heights = new HashSet<float>();
        for (int i = 1; i <= 8; i++)
        {
            heights.Add(board.position.y);
            TestGame.Run("swipe 540 312 647 648", "wait 1.7");
            Assert.Equal(i, gm.Attempt);
            Assert.Equal(i, bars.Count(b => b.gameObject.activeSelf));
            TestGame.Run("wait 0.8");
        }
        Assert.Equal(8, heights.Count);
        int score = gm.GetActualNumberStat();
        Assert.InRange(score, 8, 32);
        Assert.Empty(chest.GetComponents<HingeJoint>());
        TestGame.Run("wait 1.5");
        Assert.True(chest.transform.position.y < 0, "the chest fell");
        Assert.Equal(150, gm.Coins);

        TestGame.Run("swipe 540 312 627 600", "wait 3");
        Assert.Equal(score, gm.playerData.targetMaxCombo);
        Assert.Equal(0, gm.CurrentNumberStat);
    }

    [Fact]
    public void TargetBandsScoreOneToFour()
    {
        TestGame.Start();
        var knife = TestGame.Find<GameManager>().GetCurrentKnifeControl();
        MethodInfo calc = typeof(KnifeControl).GetMethod("CalcTargetPoints", Any);
        // Board top at y 10: bands of 2.1 from 4.2 below it, 4 in the middle (0.55 +- 1.05).
        var cases = new Dictionary<float, int>
        {
            { 9f, 1 }, { 5f, 2 }, { 3f, 3 }, { 0.5f, 4 }, { -1.5f, 3 }, { -3.5f, 2 }, { -6f, 1 },
        };
        foreach (var c in cases)
            Assert.Equal(c.Value, (int)calc.Invoke(knife, new object[] { c.Key, 10f }));
    }
}
