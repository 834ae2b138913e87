/*
 * Drives the game through TestGame command strings to check cloud save, promo codes, sharing,
 * leaderboards, analytics, remote knife parameters and network time. Most tests begin with
 * Returning, which builds a profile past every tutorial, saves it, relaunches from the same data
 * folder and goes to the menu; its optional callback runs after the first start and before that
 * save. Remote data comes from the Firebase database file written by WriteDatabase, or from
 * LocalHttpServer and LocalNtpServer. Shown and Text read GuiManager's private fields by name.
 * Engine.Log is static, so both tests that capture it put the old handler back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Firebase.Auth;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 13-16: cloud save, promo codes, sharing and scores, knife parameters, network time.</summary>
public class CloudTests
{
    /// <summary>
    /// The field may hold a GameObject or a Component, and for a component its own GameObject is
    /// checked. activeSelf is the object's own flag, so a shown child of a hidden parent still
    /// counts as shown.
    /// </summary>
    static bool Shown(string guiField)
    {
        object o = TestGame.Field<object>(TestGame.Find<GuiManager>(), guiField);
        return (o as GameObject ?? ((Component)o).gameObject).activeSelf;
    }

    static string Text(string guiField)
    {
        return TestGame.Field<Text>(TestGame.Find<GuiManager>(), guiField).text;
    }

    /// <summary>A player past the tutorials with records in every mode, relaunched and on the menu.</summary>
    static string Returning(int coins = 300, Action firstLaunch = null)
    {
        // Start returns the data folder, and Relaunch below reuses it so that the saved profile is
        // loaded again.
        string dir = TestGame.Start();
        if (firstLaunch != null) firstLaunch();
        PlayerData p = TestGame.Find<GameManager>().playerData;
        // Clears every public bool field of PlayerData whose name ends in Tutor, so no tutorial
        // step gets in the way; a new flag named that way is cleared with no change here.
        foreach (FieldInfo f in typeof(PlayerData).GetFields())
            if (f.FieldType == typeof(bool) && f.Name.EndsWith("Tutor")) f.SetValue(p, false);
        p.coins = coins;
        // Sets records in all four modes, which the leaderboard test reads back as 12, 40, 7 and
        // 9.
        p.meditationMaxThrust = 12;
        p.endlessTotalObjects = 40;
        p.treesMaxHeight = 7f;
        p.targetMaxCombo = 9;
        // Saving before Relaunch is what makes these values part of the loaded profile rather than
        // edits held only in memory.
        TestGame.Find<GameManager>().SavePlayerData();
        TestGame.Relaunch(dir);
        // Goes from the start screen to the menu, and the half-second wait gives the menu time to
        // open before the caller's checks.
        TestGame.Run("call GuiManager.ButtonHome", "wait 0.5");
        return dir;
    }

    /// <summary>
    /// Creates the folder of the database file first, so the first write into a fresh data folder
    /// finds a directory to write into.
    /// </summary>
    static void WriteDatabase(string json)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Firebase.Database.FirebaseDatabase.DataFilePath));
        File.WriteAllText(Firebase.Database.FirebaseDatabase.DataFilePath, json);
    }

    /// <summary>
    /// Swaps Engine.Log for a collector; the caller must keep the old handler and restore it, as
    /// both callers do in finally.
    /// </summary>
    static List<string> CaptureLog()
    {
        List<string> lines = new List<string>();
        Engine.Log = s => lines.Add(s);
        return lines;
    }

    [Fact]
    public void CloudSignInUploadDownloadRestoreAndNewVersion()
    {
        // The callback checks that the first start created an account and uploaded exactly one
        // save, then writes update version 5, which the relaunch reads.
        Returning(300, () =>
        {
            // First launch: the account is created and the save uploaded.
            Assert.Contains("@players.example", File.ReadAllText(FirebaseAuth.AccountsPath));
            // The password is a secret of its own, not the install id that the mail is made from.
            Assert.NotEqual(PlayerPrefs.GetString("deviceId"), TestGame.Field<string>(TestGame.Find<FirebaseStorageControl>(), "userPassword"));
            Assert.Single(Directory.GetFiles(FirebaseStorage.StorageFolder));
            WriteDatabase("{\"UpdateVersion\":{\"Android\":5}}");
        });
        var gm = TestGame.Find<GameManager>();
        // Version 5 is above the scene's version 1, so the relaunch opens the new-version popup.
        Assert.True(Shown("popUpNewVersion"));
        TestGame.Run("call GuiManager.ButtonNewVersionClose", "wait 1");

        // Changed after the first launch's upload, so the next upload carries an open weapon and a
        // rewarded achievement.
        gm.playerData.weaponStates[1] = ItemState.Open;
        gm.playerData.achivmentStates.Add(AchivmentState.Rewarded);
        TestGame.Run("call GuiManager.ButtonCloudSavePopUp", "call GuiManager.ButtonCloudSaveUpload", "wait 0.5");
        Assert.Equal("Cloud save complete", Text("cloudResultText"));

        // Local progress is spoiled after the upload so the restore is visible: each value below
        // must come back from the cloud copy.
        gm.Coins = 1;
        gm.playerData.meditationMaxThrust = 0;
        gm.playerData.weaponStates[1] = ItemState.Closed;
        gm.playerData.achivmentStates.Clear();
        TestGame.Run("call GuiManager.ButtonCloudSaveDownload", "wait 0.5");
        Assert.Equal("Cloud save complete", Text("cloudResultText"));
        Assert.True(Shown("popUpRestoreCloudSave"));

        TestGame.Run("call GuiManager.ButtonCloudSaveExit", "call GuiManager.ButtonRestoreCloudSaveOk", "wait 1");
        // SetSavedData ends with SetMoney(1).
        Assert.Equal(301, gm.Coins);
        Assert.Equal(12, gm.playerData.meditationMaxThrust);
        Assert.Equal(ItemState.Open, gm.playerData.weaponStates[1]);
        Assert.Equal(new[] { AchivmentState.Rewarded }, gm.playerData.achivmentStates);
        Assert.True(gm.playerDataU3.allowUpload);
    }

    [Fact]
    public void CloudReportsSameVersionUnavailableFileAndNoConnection()
    {
        // The scene's version is 1: the same version is no update.
        Returning(300, () => WriteDatabase("{\"UpdateVersion\":{\"Android\":1}}"));
        Assert.False(Shown("popUpNewVersion"));
        // Deleting the storage folder removes the uploaded save, so the download finds nothing and
        // the restore popup stays closed.
        Directory.Delete(FirebaseStorage.StorageFolder, true);
        TestGame.Run("call GuiManager.ButtonCloudSavePopUp", "call GuiManager.ButtonCloudSaveDownload", "wait 0.5");
        Assert.Equal("Cloud save is unavailable", Text("cloudResultText"));
        Assert.False(Shown("popUpRestoreCloudSave"));
        TestGame.Run("call GuiManager.ButtonCloudSaveExit", "wait 1");

        // internetReachability is static, so finally sets it back even when an assertion fails,
        // and later tests keep their connection.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            TestGame.Run("call GuiManager.ButtonCloudSavePopUp");
            // Without a connection, the no-connection popup opens in place of the cloud popup.
            Assert.True(Shown("popUpNoConnection"));
            Assert.False(Shown("popUpCloudSave"));
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void CloudRestoreOfShorterListsKeepsTheLocalRest()
    {
        Returning();
        var gm = TestGame.Find<GameManager>();
        // Keeps references to the full local lists, which are put back after the short lists are
        // uploaded.
        List<ItemState> states = gm.playerData.weaponStates;
        List<float> prices = gm.playerData.weaponsAdsPrice;
        int count = states.Count, priceCount = prices.Count;
        // At least four states and two prices are needed, because index 3 and the last price are
        // checked after the restore.
        Assert.True(count > 3 && priceCount > 1);

        // An older save with fewer weapons is in the cloud.
        gm.playerData.weaponStates = new List<ItemState> { ItemState.Selected, ItemState.Open };
        gm.playerData.weaponsAdsPrice = new List<float> { 7f };
        TestGame.Run("call GuiManager.ButtonCloudSavePopUp", "call GuiManager.ButtonCloudSaveUpload", "wait 0.5");
        // Indices 0 and 1 now differ from the cloud copy, and index 3 lies past its end.
        states[0] = ItemState.Open;
        states[1] = ItemState.Closed;
        states[3] = ItemState.Open;
        float lastPrice = prices[priceCount - 1];
        gm.playerData.weaponStates = states;
        gm.playerData.weaponsAdsPrice = prices;

        TestGame.Run("call GuiManager.ButtonCloudSaveDownload", "wait 0.5",
                     "call GuiManager.ButtonCloudSaveExit", "call GuiManager.ButtonRestoreCloudSaveOk", "wait 1");
        // Worked case: the restore takes index 0 (Selected) and index 1 (Open) from the cloud, and
        // keeps the local length and index 3 (Open); prices likewise take 7 at index 0 and keep
        // the local last price.
        Assert.Equal(count, gm.playerData.weaponStates.Count);
        Assert.Equal(ItemState.Selected, gm.playerData.weaponStates[0]);
        Assert.Equal(ItemState.Open, gm.playerData.weaponStates[1]);
        Assert.Equal(ItemState.Open, gm.playerData.weaponStates[3]);
        Assert.Equal(priceCount, gm.playerData.weaponsAdsPrice.Count);
        Assert.Equal(7f, gm.playerData.weaponsAdsPrice[0]);
        Assert.Equal(lastPrice, gm.playerData.weaponsAdsPrice[priceCount - 1]);
    }

    [Fact]
    public void PromoCodeSucceedsOnceOtherwiseNothing()
    {
        // 200 coins plus the code's 100 give the 300 checked below.
        Returning(200);
        var gm = TestGame.Find<GameManager>();
        // The database holds one valid code worth 100 coins.
        WriteDatabase("{\"Promo\":{\"ABCDEFGHIJ\":100}}");
        // ABC is shorter than any stored code: no result text is shown and the input field stays
        // interactable, so the apply is expected to do nothing.
        TestGame.Run("call GuiManager.ButtonPromoCodePopUp", "call InputField.set_text ABC", "call GuiManager.ButtonPromoCodeApply", "wait 0.5");
        Assert.False(TestGame.Field<Text>(TestGame.Find<GuiManager>(), "promoResultText").enabled);
        Assert.True(TestGame.Field<InputField>(TestGame.Find<GuiManager>(), "promoCodeInputField").interactable);

        TestGame.Run("call InputField.set_text ABCDEFGHIJ", "call GuiManager.ButtonPromoCodeApply", "wait 0.5");
        Assert.Equal("Promo code accepted!", Text("promoResultText"));
        Assert.Equal(300, gm.Coins);
        Assert.Contains("ABCDEFGHIJ", gm.playerDataU2.promocodes);

        // A used code and an unknown code each get their own message, hide the loading indicator
        // and leave the coins at 300.
        foreach (var (code, answer) in new[] { ("ABCDEFGHIJ", "This promo code has already been used"), ("KLMNOPQRST", "Promo code not found") })
        {
            TestGame.Run("call GuiManager.ButtonPromoCodeExit", "wait 1", "call GuiManager.ButtonPromoCodePopUp",
                         "call InputField.set_text " + code, "call GuiManager.ButtonPromoCodeApply", "wait 0.5");
            Assert.Equal(answer, Text("promoResultText"));
            Assert.False(TestGame.Field<GameObject>(TestGame.Find<GuiManager>(), "promoLoading").activeSelf);
        }
        Assert.Equal(300, gm.Coins);
    }

    [Fact]
    public void ShareRecordLeaderboardsAndAnalytics()
    {
        Returning(200);
        var gm = TestGame.Find<GameManager>();
        TestGame.Run("call GuiManager.ButtonShare");
        // The menu share must send text with a link and a png path, both of which NativeShare
        // records.
        Assert.StartsWith("Try to beat my record! http", NativeShare.LastShareText);
        Assert.EndsWith(".png", NativeShare.LastSharePath);

        TestGame.Run("call GuiManager.ButtonPlay", "call GuiManager.ButtonSwitchMode true", "wait 1");
        Assert.Equal(GameMode.Endless, gm.GetGeneratorMode());
        // The shared record is the saved Endless record of 40, as the share text below shows.
        TestGame.Run("call GuiManager.ButtonShootEndlessRecord", "wait 0.5");
        Assert.True(Shown("newRecord") && Shown("shareReward"));
        TestGame.Run("call GuiManager.ButtonShareNewRecord", "wait 1");
        Assert.Equal("40", NativeShare.LastShareText);
        Assert.Equal("KnifeRecord.png", NativeShare.LastSharePath);
        // The first record share in Endless pays 50 coins, so 200 becomes 250.
        Assert.Equal(250, gm.Coins);
        // Within 30 minutes in Endless: shared again, no reward.
        TestGame.Run("call GuiManager.ButtonShootEndlessRecord", "wait 0.5");
        Assert.False(Shown("shareReward"));
        TestGame.Run("call GuiManager.ButtonShareNewRecord", "wait 1");
        Assert.Equal(250, gm.Coins);

        // Opening the leaderboards reports each mode's saved best, with the Trees height of 7f
        // arriving as 7.
        TestGame.Run("call GuiManager.ButtonLeadersBoard");
        Assert.Equal(40, SocialHelper.Best[GameMode.Endless]);
        Assert.Equal(12, SocialHelper.Best[GameMode.Meditation]);
        Assert.Equal(7, SocialHelper.Best[GameMode.Trees]);
        Assert.Equal(9, SocialHelper.Best[GameMode.Target]);

        // Losing focus is expected to log the three analytics events, and Coins=250 is the balance
        // after the share reward.
        Action<string> log = Engine.Log;
        List<string> lines = CaptureLog();
        try { TestGame.Run("focus off"); }
        finally { Engine.Log = log; }
        Assert.Contains(lines, l => l.StartsWith("Analytics SessionTime"));
        Assert.Contains(lines, l => l.StartsWith("Analytics PersonalStats Coins=250"));
        Assert.Contains(lines, l => l.StartsWith("Analytics HitsAndFails"));
    }

    /// <summary>
    /// Reads all of the named knife's parameters through ref arguments but returns only the force.
    /// </summary>
    static float Force(string knife)
    {
        float force = 0, torque = 0, min = 0, max = 0, add = 0, minStalk = 0, maxStalk = 0;
        int particles = 0;
        KnifesJsonParametrs.Get(knife).GetParametrs(ref force, ref torque, ref min, ref max, ref particles, ref add, ref minStalk, ref maxStalk);
        return force;
    }

    /// <summary>Back to the menu: a download starts; frames until it has finished.</summary>
    static void MenuDownload()
    {
        // Play then Home returns to the menu, which must start a download whose coroutine handle
        // is kept in the private field load.
        var k = TestGame.Find<KnifesJsonParametrs>();
        TestGame.Run("call GuiManager.ButtonPlay", "call GuiManager.ButtonHome");
        Assert.NotNull(TestGame.Field<Coroutine>(k, "load"));
        WaitForDownload(k);
    }

    /// <summary>Frames until the remote download has finished (its coroutine handle is cleared).</summary>
    static void WaitForDownload(KnifesJsonParametrs k)
    {
        // Runs at most 200 rounds of 0.05 s of game time plus 10 ms of real sleep, so at least 2 s
        // of real time; the sleep lets the HTTP task finish on its own thread, because the WWW is
        // done only when that task ends.
        for (int i = 0; i < 200 && TestGame.Field<Coroutine>(k, "load") != null; i++)
        {
            TestGame.Run("wait 0.05");
            Thread.Sleep(10);
        }
        Assert.Null(TestGame.Field<Coroutine>(k, "load"));
    }

    [Fact]
    public void KnifeParametersLoadBundledThenRemoteOnEachMenu()
    {
        // A unique temporary folder served by LocalHttpServer acts as the remote host, and
        // Knifes/KnifesParametrs.txt is the path that is requested.
        string folder = Path.Combine(Path.GetTempPath(), "knife-http-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Knifes"));
        string file = Path.Combine(folder, "Knifes", "KnifesParametrs.txt");
        string bundled = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "KnifesParametrs.txt"));
        LocalHttpServer server = new LocalHttpServer();
        string url = server.Start(folder);
        try
        {
            // No remote file yet (404): the bundled parameters are used.
            Environment.SetEnvironmentVariable("KNIFE_PARAMS_URL", url + "Knifes/KnifesParametrs.txt");
            TestGame.Start();
            WaitForDownload(TestGame.Find<KnifesJsonParametrs>());
            // 5.3 is KitchenKnife's force in the bundled file, and an unknown knife name gives an
            // empty name.
            Assert.Equal(5.3f, Force("KitchenKnife"));
            Assert.Equal(string.Empty, KnifesJsonParametrs.Get("NoSuchKnife").GetName());

            // The served copy differs from the bundled file only in KitchenKnife's force, from 5.3
            // to 3.5, so reading 3.5 proves the remote file was loaded.
            File.WriteAllText(file, bundled.Replace("\"name\":\"KitchenKnife\",\"forceRatio\":5.3", "\"name\":\"KitchenKnife\",\"forceRatio\":3.5"));
            MenuDownload();
            Assert.Equal(3.5f, Force("KitchenKnife"));
            // The next return to the menu restarts the knife with it; the next play throws with it.
            TestGame.Run("call GuiManager.ButtonPlay", "call GuiManager.ButtonHome", "call GuiManager.ButtonPlay");
            // curWeapon is the knife of the new play, and its forceRatio shows that the remote
            // value reached the thrown knife.
            Transform knife = TestGame.Field<Transform>(TestGame.Find<GameManager>(), "curWeapon");
            Assert.Equal("KitchenKnife", knife.name);
            Assert.Equal(3.5f, TestGame.Field<float>(knife.GetComponent<KnifeControl>(), "forceRatio"));

            // With the server stopped the next download fails, and the last loaded value of 3.5
            // must stay.
            server.Stop();
            MenuDownload();
            Assert.Equal(3.5f, Force("KitchenKnife"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("KNIFE_PARAMS_URL", null);
            server.Stop();
        }
    }

    [Fact]
    public void NetworkTimeFromTheHost()
    {
        TestGame.Start();
        Action<string> log = Engine.Log;
        List<string> lines = CaptureLog();
        // ntp logs a single line of "network time " followed by the time, which is parsed with the
        // invariant culture.
        try { TestGame.Run("ntp"); }
        finally { Engine.Log = log; }
        DateTime shown = DateTime.ParseExact(lines.Single().Substring("network time ".Length), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        // The shown time must lie within 60 seconds either way of DateTime.UtcNow, so it is in
        // UTC.
        Assert.InRange((shown - DateTime.UtcNow).TotalSeconds, -60, 60);
    }

    /// <summary>
    /// Points the static RemoteDate host and port at the local server, which stay set after the
    /// call, then polls the result by id up to 30 times at 50 ms, about 1.5 s, and gives false if
    /// no answer came.
    /// </summary>
    static bool Ask(int port, out DateTime time)
    {
        RemoteDate.NtpHost = "127.0.0.1";
        RemoteDate.NtpPort = port;
        int id = RemoteDate.DiscoverNetworkTime();
        time = default(DateTime);
        for (int i = 0; i < 30; i++)
        {
            if (new RemoteDate().GetNetworkTime(id, out time)) return true;
            Thread.Sleep(50);
        }
        return false;
    }

    [Fact]
    public void NtpTimestampArithmeticAndFailedRequest()
    {
        LocalNtpServer server = new LocalNtpServer();
        int port = server.Start();
        DateTime time;
        // The time carries 500 ms, so equality after the round trip shows that the fraction of a
        // second is converted back exactly.
        DateTime t = new DateTime(2026, 12, 13, 10, 30, 15, 500);
        server.Clock = () => t;
        Assert.True(Ask(port, out time));
        Assert.Equal(t, time);
        // Once the server is stopped nothing answers on that port, so all 30 polls fail and Ask
        // returns false.
        server.Stop();
        Assert.False(Ask(port, out time));
    }
}
