/*
 * Checks the first start, the choice of language, the save and reload of the profile, and the
 * storage layer beneath them. Tests start the game in a fresh data folder, drive it with command
 * strings and relaunch from the same folder to see what was stored. The storage tests use
 * DataManager directly with its Json and Binary serializers: every PlayerData field must survive
 * the round trip, a damaged save must lead to a fresh profile, and the file API must write gzip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Tools;
using Assets.Scripts.Utilities;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    /// <summary>
    /// A player's way through the swipe tutorial: OK on the disclaimer, a stick, a restart, then the
    /// weapons shop opened three times; the new-modes hint that follows ends the tutorial.
    /// </summary>
    internal static readonly string[] PastSwipeTutorial =
    {
        "call GuiManager.ButtonSetDisclaimer false", "swipe 540 312 540 1100", "wait 3", "call GuiManager.ButtonRestart",
        "call GuiManager.ButtonWeapons", "call GuiManager.ButtonWeapons", "call GuiManager.ButtonWeapons",
        "call GuiManager.ButtonWeapons", "call GuiManager.ButtonWeapons", "call GuiManager.ButtonWeapons", "wait 1",
    };

    [Fact]
    public void FirstLaunchShowsNewProfile()
    {
        // systemLanguage is static, so finally sets it back to English for later tests.
        Application.systemLanguage = SystemLanguage.Russian;
        try { TestGame.Start(); }
        finally { Application.systemLanguage = SystemLanguage.English; }

        var gm = TestGame.Find<GameManager>();
        var gui = TestGame.Find<GuiManager>();
        Assert.Equal(100, gm.playerData.coins);
        Assert.Equal(ItemState.Selected, gm.playerData.weaponStates[0]);
        Assert.True(gm.playerData.swipeTutor && gm.playerData.fullTutor && gm.playerData.mediationTutor);
        Assert.Equal("Russian", gm.playerData.language);
        // The Russian name of the first mode shows that the Russian texts were loaded, not only
        // the language setting saved.
        Assert.Equal("Дзен", LocalizationManager.Instance.GetTextByKey("g_mod1"));
        Assert.Equal(GuiState.Menu, gui.GetCurrentGuiState());
        Assert.NotNull(GameObject.Find("Disclaimer"));

        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "wait 1");
        Assert.Null(GameObject.Find("Disclaimer"));
        Assert.Equal(GuiState.GamePlay, gui.GetCurrentGuiState());
        Assert.Equal(GameState.GamePlay, gm.gameState);
        // Before the swipe, the tutor animation is in its first state and no drag is complete.
        Assert.Equal("full1", GameObject.Find("Tutor").GetComponent<Animator>().currentStateName);
        Assert.False(gm.CompleteDrag);

        float y = gm.GetKnifePositionY();
        // A swipe from y 312 to y 1100 on screen throws the knife, which must then rise more than
        // one unit.
        TestGame.Run("swipe 540 312 540 1100", "wait 0.2");
        Assert.True(gm.CompleteDrag);
        Assert.False(gm.playerData.firstSwipeKnife);
        Assert.True(gm.GetKnifePositionY() > y + 1);
    }

    [Fact]
    public void UnlistedSystemLanguageGivesEnglish()
    {
        // Afrikaans is not one of the game's languages, so English must be chosen.
        Application.systemLanguage = SystemLanguage.Afrikaans;
        try { TestGame.Start(); }
        finally { Application.systemLanguage = SystemLanguage.English; }

        Assert.Equal("English", TestGame.Find<GameManager>().playerData.language);
        Assert.Equal("Zen", LocalizationManager.Instance.GetTextByKey("g_mod1"));
    }

    [Fact]
    public void QuitSavesAndRelaunchRestoresProfile()
    {
        string dir = TestGame.Start();
        TestGame.Run(PastSwipeTutorial);
        // Playing Endless after the tutorial leaves a platform layout to compare after the
        // relaunch.
        TestGame.Run("call GuiManager.ButtonSwitchMode true", "wait 1", "swipe 540 312 700 1100", "wait 3");
        var gm = TestGame.Find<GameManager>();
        var gen = TestGame.Find<Generator>();
        gm.playerData.coins = 345;
        gm.playerData.meditationMaxThrust = 12;
        gm.playerData.weaponStates[3] = ItemState.Open;
        string platform = TestGame.Field<Transform>(gen, "lastEndlessThrustedPlatform").name;
        // Names plus positions make the layout comparable as strings, because the relaunch creates
        // new objects.
        string[] layout = TestGame.Field<List<Transform>>(gen, "activePoolEndless").Select(t => t.name + t.position).ToArray();
        // quit is the only save here, so the values set just before it must survive through it.
        TestGame.Run("quit");

        TestGame.Relaunch(dir);
        gm = TestGame.Find<GameManager>();
        gen = TestGame.Find<Generator>();
        Assert.Equal(345, gm.Coins);
        Assert.Equal(12, gm.playerData.meditationMaxThrust);
        Assert.Equal(ItemState.Open, gm.playerData.weaponStates[3]);
        Assert.False(gm.playerData.swipeTutor);
        Assert.False(gm.playerData.collectComboTutor);
        // The start gives the app focus: a returning player's new day offers the daily prize.
        Assert.Equal(GuiState.DailyPrize, TestGame.Find<GuiManager>().GetCurrentGuiState());
        Assert.Equal(platform, TestGame.Field<Transform>(gen, "lastEndlessThrustedPlatform").name);
        Assert.Equal(layout, TestGame.Field<List<Transform>>(gen, "activePoolEndless").Select(t => t.name + t.position).ToArray());
    }

    [Fact]
    public void JsonMirrorKeepsEveryPlayerDataField()
    {
        // Engine.Reset and a new data folder give a clean state without starting the game.
        Engine.Reset();
        TestGame.NewDataFolder();
        var data = new PlayerData();
        int n = 1;
        // Each field gets a distinct sample from a rising counter, so a field read back from the
        // wrong place would show in the comparison.
        foreach (FieldInfo f in typeof(PlayerData).GetFields())
            f.SetValue(data, Sample(f.FieldType, n++));

        var json = new DataManager(SerializerType.Json);
        json.Save("unused", "save1", data);
        Assert.True(json.TryLoad("unused", "save1", out PlayerData back));

        foreach (FieldInfo f in typeof(PlayerData).GetFields())
        {
            object a = f.GetValue(data), b = f.GetValue(back);
            // A date may come back in local time (lastShopGetCoins): the same instant.
            if (a is DateTime) { a = ((DateTime)a).ToUniversalTime(); b = ((DateTime)b).ToUniversalTime(); }
            // Comparing JSON text also covers lists and structs, whose Equals would compare
            // references, and the field name serves as the failure message.
            Assert.True(JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b), f.Name);
        }
    }

    /// <summary>
    /// Gives n for int, n + 0.5 for float (the third field gets 3.5), true, "s" + n, a UTC date n
    /// days past a fixed start, and a vector of n, n+1, n+2. Any other type is taken to be a
    /// generic list and gets one sample item; a non-generic type there throws at the index into
    /// GetGenericArguments.
    /// </summary>
    static object Sample(Type t, int n)
    {
        if (t == typeof(int)) return n;
        if (t == typeof(float) || t == typeof(float?)) return n + 0.5f;
        if (t == typeof(bool)) return true;
        if (t == typeof(string)) return "s" + n;
        if (t == typeof(DateTime)) return new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(n);
        if (t == typeof(SerializableVector3)) return new SerializableVector3(n, n + 1, n + 2);
        // The second value in GetValues differs from the lowest one, so a field left at its lowest
        // value would be caught.
        if (t.IsEnum) return Enum.GetValues(t).GetValue(1);
        Type item = t.GetGenericArguments()[0];
        var list = (System.Collections.IList)Activator.CreateInstance(t);
        list.Add(Sample(item, n));
        return list;
    }

    [Fact]
    public void Save1FallsBackToBinaryFileAndDamagedSaveGivesFreshProfile()
    {
        TestGame.Start();
        PlayerData old = TestGame.Find<GameManager>().playerData;
        old.swipeTutor = false;
        old.coins = 777;
        string binDir = TestGame.NewDataFolder();
        // Saved without an extension, unlike the copy below, and it is the file the relaunch from
        // binDir must find.
        new DataManager(SerializerType.Binary).Save(binDir + "/playerData", "save1", old);
        // A path that has an extension is written and read as it is.
        var binary = new DataManager(SerializerType.Binary);
        binary.Save(binDir + "/copy.bin", "save1", old);
        Assert.True(binary.TryLoad(binDir + "/copy.bin", "save1", out PlayerData copy));
        Assert.Equal(777, copy.coins);

        // binDir holds no Json save, so the 777 coins can only come from the binary file.
        TestGame.Relaunch(binDir);
        Assert.Equal(777, TestGame.Find<GameManager>().Coins);

        string bad = TestGame.NewDataFolder();
        // Both stores are damaged: the Json in PlayerPrefs breaks off inside an array, and the
        // binary file is plain text; each failure must be logged and a fresh profile of 100 coins
        // must follow.
        File.WriteAllText(Path.Combine(bad, "PlayerPrefs.json"), "{\"strings\":{\"save1\":\"{\\\"coins\\\": [\"}}");
        File.WriteAllText(Path.Combine(bad, "playerData.save"), "damaged");
        var log = new List<string>();
        Engine.Log = log.Add;
        try { TestGame.Relaunch(bad); }
        finally { Engine.Log = s => Console.WriteLine(s); }
        Assert.Contains(log, l => l.Contains("Failed to deserialize Json"));
        Assert.Contains(log, l => l.Contains("Failed to deserialize Binary"));
        var gm = TestGame.Find<GameManager>();
        Assert.Equal(100, gm.Coins);
        // The fresh profile must still play, with a swipe after the disclaimer starting the game.
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "swipe 540 312 540 1100");
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.False(gm.playerData.firstSwipeKnife);
    }

    [Fact]
    public void FileApiWritesAndReadsGzipFile()
    {
        string dir = Path.Combine(TestGame.NewDataFolder(), "files");
        var files = new DataManager();
        // Typed as object: a typed value binds to Save<T>, which writes PlayerPrefs.
        files.Save(dir, "settings", (object)new PlayerDataU1 { music = false });

        byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "settings"));
        // 0x1f 0x8b opens every gzip stream, so the file was written compressed.
        Assert.Equal(new byte[] { 0x1f, 0x8b }, bytes.Take(2).ToArray());
        Assert.False(files.Load<PlayerDataU1>(dir, "settings").music);
        Assert.False(((PlayerDataU1)files.Load(dir, "settings", typeof(PlayerDataU1))).music);
        // A missing file gives null, and so does an uncompressed JSON file.
        Assert.Null(files.Load<PlayerDataU1>(dir, "missing"));

        File.WriteAllText(Path.Combine(dir, "plain"), "{\"music\":false}");
        Assert.Null(files.Load<PlayerDataU1>(dir, "plain"));

        // The Binary serializer goes through the same file API and must round-trip its value as
        // well.
        var binary = new DataManager(SerializerType.Binary);
        binary.Save(dir, "bin", (object)new PlayerDataU3 { allowUpload = true });
        Assert.True(binary.Load<PlayerDataU3>(dir, "bin").allowUpload);
    }
}
