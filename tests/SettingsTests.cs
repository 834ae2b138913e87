/*
 * Drives the running game's settings, language, about and back-key screens end to end through
 * TestGame. TestGame starts the host on a fresh data folder, feeds it text commands and reads
 * objects back by lookup or reflection. Each test presses buttons by calling their handlers by
 * name, then checks live objects such as playing AudioSources, sprites, toggles and the GUI state.
 * Several tests quit and relaunch on the same folder to show that the saved player data brings the
 * same state back. The tests share the static AudioSource.playedClips list and the Engine.Log
 * hook, which is why the assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Collects the clip names of every AudioSource under SoundManagerContainer that is playing
    /// now, so the checks do not depend on which source holds which clip.
    /// </summary>
    static string[] Playing()
    {
        return GameObject.Find("SoundManagerContainer").GetComponentsInChildren<AudioSource>()
            .Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
    }

    [Fact]
    public void SettingsSwitchesApplyAndSurviveRelaunch()
    {
        string dir = TestGame.Start();
        // The shared LaunchTests command list gets the game past the swipe tutorial, so the main
        // theme and the ambience are already playing for the checks below.
        TestGame.Run(LaunchTests.PastSwipeTutorial);
        var gm = TestGame.Find<GameManager>();
        Assert.Contains("mainTheme", Playing());
        Assert.Contains("ambienceZen", Playing());
        Image smile = GameObject.Find("Smile").GetComponent<Image>();

        TestGame.Run("call GuiManager.ButtonSettings", "call SettingsControl.SwitchSound", "call SettingsControl.SwitchMusic",
            "call SettingsControl.SwitchDrag", "call SettingsControl.SwitchSmile", "wait 1");
        Assert.False(gm.playerDataU1.sound || gm.playerDataU1.music || gm.playerDataU1.drag || gm.playerDataU1.smile);
        Assert.Empty(Playing());
        int played = AudioSource.playedClips.Count;
        smile.sprite = null;
        TestGame.Run("call GuiManager.ButtonHome", "call GuiManager.ButtonPlay", "wait 1");
        gm.SetSmile(true);
        Assert.Equal(played, AudioSource.playedClips.Count);
        Assert.Empty(Playing());
        Assert.Null(smile.sprite);

        TestGame.Run("quit");
        // The relaunch reloads the folder that the quit wrote, so all four flags must still be
        // false and nothing may be playing.
        TestGame.Relaunch(dir);
        gm = TestGame.Find<GameManager>();
        Assert.False(gm.playerDataU1.sound || gm.playerDataU1.music || gm.playerDataU1.drag || gm.playerDataU1.smile);
        Assert.Empty(Playing());

        // Drag is left off, so only sound, music and smile come back on; ButtonPlay then has to
        // start the main theme again.
        TestGame.Run("call GuiManager.ButtonSettings", "call SettingsControl.SwitchSound", "call SettingsControl.SwitchMusic",
            "call SettingsControl.SwitchSmile", "call GuiManager.ButtonPlay", "wait 1");
        Assert.Contains("mainTheme", Playing());
        played = AudioSource.playedClips.Count;
        gm.SetSmile(true);
        // The Image is looked up again instead of reusing smile, which was taken before the
        // relaunch.
        Assert.StartsWith("smileGood", GameObject.Find("Smile").GetComponent<Image>().sprite.name);
        Assert.True(AudioSource.playedClips.Count > played);
    }

    [Fact]
    public void LanguageToggleChangesTextsAndIsSaved()
    {
        string dir = TestGame.Start();
        TestGame.Run(LaunchTests.PastSwipeTutorial);
        TestGame.Run("call GuiManager.ButtonHome", "call GuiManager.ButtonSettings", "call GuiManager.ButtonLanguage", "toggle Russian");
        var gui = TestGame.Find<GuiManager>();
        Assert.Equal(GuiState.Settings, gui.GetCurrentGuiState());
        Assert.Equal("Russian", TestGame.Find<GameManager>().playerData.language);

        TestGame.Run("call GuiManager.ButtonHome", "call GuiManager.ButtonPlay", "wait 1");
        // The previous-mode button's label must be in Russian after entering play.
        Assert.Equal("Мишень", GameObject.Find("PrevModeButton").GetComponentInChildren<Text>().text);

        TestGame.Run("quit");
        TestGame.Relaunch(dir);
        // After the relaunch the language comes only from the saved data; no toggle has been
        // pressed in this run.
        Assert.Equal("Russian", TestGame.Find<GameManager>().playerData.language);
        TestGame.Run("call GuiManager.ButtonPlay", "wait 1");
        Assert.Equal("Мишень", GameObject.Find("PrevModeButton").GetComponentInChildren<Text>().text);
        TestGame.Run("call GuiManager.ButtonSettings", "call GuiManager.ButtonLanguage");
        Assert.True(GameObject.Find("Russian").GetComponent<Toggle>().isOn);
        // The scene's English toggle goes off as the saved one comes on, and takes the uncheck colour.
        Assert.Equal(GuiState.Language, TestGame.Find<GuiManager>().GetCurrentGuiState());
        // Casting Color32 to Color scales each channel to 0..1, for example 200 becomes about
        // 0.784, so the Text's float colour can be compared directly: the chosen label is
        // (255,200,0) and the other one is (160,160,160).
        Assert.Equal((Color)new Color32(255, 200, 0, 255), GameObject.Find("Russian").GetComponentInChildren<Text>().color);
        Assert.Equal((Color)new Color32(160, 160, 160, 255), GameObject.Find("English").GetComponentInChildren<Text>().color);
    }

    [Fact]
    public void AboutScrollsByItselfAndLogoSpringsBack()
    {
        TestGame.Start();
        // The three-second wait lets the About panel open and its auto scroll run before the
        // content position is read.
        TestGame.Run("call GuiManager.ButtonAbout", "wait 3");
        Assert.Equal(GuiState.About, TestGame.Find<GuiManager>().GetCurrentGuiState());
        var content = (RectTransform)GameObject.Find("AboutScroll").transform.Find("Content");
        float y = content.anchoredPosition.y;
        Assert.True(y > -800);

        // While the pointer is down the auto scroll holds still, so the position is unchanged
        // after 2 s; after pointer up it moves on again.
        TestGame.Run("call AboutAutoScroll.OnPointerDown", "wait 2");
        Assert.Equal(y, content.anchoredPosition.y);
        TestGame.Run("call AboutAutoScroll.OnPointerUp", "wait 3");
        Assert.True(content.anchoredPosition.y > y);

        Transform logo = GameObject.Find("Logo").transform;
        // Dragging from (500,900) to (700,1000) on the Logo tilts it by more than 10° and turns
        // its Animator off. Within 2 s it is back under 1° with the Animator on again.
        TestGame.Run("swipe 500 900 700 1000 Logo");
        Assert.True(Quaternion.Angle(logo.rotation, Quaternion.identity) > 10);
        Assert.False(logo.GetComponent<Animator>().enabled);
        TestGame.Run("wait 2");
        Assert.True(Quaternion.Angle(logo.rotation, Quaternion.identity) < 1);
        Assert.True(logo.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void BackKeyReturnsFromPanelsAndQuitsFromMenu()
    {
        string dir = TestGame.Start();
        var gui = TestGame.Find<GuiManager>();
        // Once the disclaimer is dismissed on a first launch, escape leaves the game in GamePlay.
        TestGame.Run("call GuiManager.ButtonSetDisclaimer false", "key escape");
        Assert.Equal(GuiState.GamePlay, gui.GetCurrentGuiState());

        TestGame.Run(LaunchTests.PastSwipeTutorial.Skip(1).ToArray());
        TestGame.Run("key escape");
        Assert.Equal(GuiState.Menu, gui.GetCurrentGuiState());
        TestGame.Run("call GuiManager.ButtonWeapons", "key escape");
        Assert.Equal(GuiState.Menu, gui.GetCurrentGuiState());
        // The golden shop opens as a modal over Menu; escape closes only the modal, and the state
        // stays Menu.
        TestGame.Run("call GuiManager.ButtonGoldenShop");
        Assert.True(gui.IsAnyModalWindowOpened());
        TestGame.Run("key escape");
        Assert.False(gui.IsAnyModalWindowOpened());
        Assert.Equal(GuiState.Menu, gui.GetCurrentGuiState());
        // Escape goes back one level at a time: Language to Settings, then Settings to Menu, and
        // at Menu it quits.
        TestGame.Run("call GuiManager.ButtonSettings", "call GuiManager.ButtonLanguage", "key escape");
        Assert.Equal(GuiState.Settings, gui.GetCurrentGuiState());
        TestGame.Run("key escape");
        Assert.Equal(GuiState.Menu, gui.GetCurrentGuiState());

        // A coin count that stands out makes the save written on quit easy to find in the file.
        TestGame.Find<GameManager>().playerData.coins = 555;
        var log = new List<string>();
        // Logging is redirected to catch the "Application.Quit" line; the finally block puts the
        // console writer back even if Run throws.
        Engine.Log = log.Add;
        try { TestGame.Run("key escape"); }
        finally { Engine.Log = s => Console.WriteLine(s); }
        Assert.Contains("Application.Quit", log);
        // PlayerPrefs.json stores the player data as an escaped JSON string; the two Replace calls
        // undo the escaped quotes and newlines so the "coins": 555 pair can be matched as plain
        // text.
        Assert.Contains("\"coins\": 555", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")).Replace("\\\"", "\"").Replace("\\n", "\n"));
    }
}
