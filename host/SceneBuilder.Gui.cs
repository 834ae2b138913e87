/*
 * Builds the managers, services and canvas of the scene and wires them into each other.
 * BuildServices creates the managers that must wake before GameManager. BuildGameManager creates
 * GameManager, one object per service component, and the EventSystem. BuildGui then builds the
 * panels and widgets and writes each into GuiManager by member name with Set, calling
 * BuildCounters on the way. BuildExtras looks up service components by type name and hangs their
 * widgets on the same panels. The static fields carry these objects between steps, so
 * BuildGameManager must precede BuildGui, and BuildGui must precede BuildExtras.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// Shared across build steps: BuildGui fills the panels that BuildCounters, BuildExtras and
    /// BuildModes attach to. BuildCounters and the end of BuildGui write into gameManager, so it
    /// must already be set.
    /// </summary>
    static GameObject shopGo, achivGo, gameManagerGo, guiGo, canvas;
    static GameManager gameManager;
    static GuiManager gui;
    static RectTransform gamePlayPanel, menuPanel, alwaysPanel, weaponsPanel, achivPanel, dailyPanel, goldenPanel;
    static GameObject clickDetectorGo;

    /// <summary>Managers whose Awake must run before GameManager's (it loads through them).</summary>
    static void BuildServices()
    {
        // Each manager gets its own root object, added in this order before GameManager exists.
        GameObject analytics = Go("Analytics");
        analytics.AddComponent<AnalyticsManager>();
        analytics.AddComponent<FirebaseAnalyticsControl>();
        analytics.AddComponent<AchivmentsControl>();
        GameObject loc = Go("Localization");
        loc.AddComponent<LocalizationManager>();
        shopGo = Go("ShopManager");
        shopGo.AddComponent<ShopManager>();
        achivGo = Go("AchivmentsManager");
        achivGo.AddComponent<AchivmentsManager>();
        // Generator handles a mode switch before GameManager, which then shows the new mode's best.
        Go("Generator").AddComponent<Generator>();
    }

    static void BuildGameManager()
    {
        gameManagerGo = Go("GameManager");
        gameManager = gameManagerGo.AddComponent<GameManager>();
        Set(gameManager, "idleTutorPause", 6f);
        Set(gameManager, "treesReviveAvailableHeight", 2);
        Set(gameManager, "shareNewRecordReward", 50);
        // The sprites carry a name and nothing else, two good smiles, two bad and one very bad.
        Set(gameManager, "goodSmiles", new[] { Sprite("smileGood0"), Sprite("smileGood1") });
        Set(gameManager, "badSmiles", new[] { Sprite("smileBad0"), Sprite("smileBad1") });
        Set(gameManager, "veryBadSmiles", new[] { Sprite("smileVeryBad0") });

        GameObject services = Go("Services");
        // Each string names both the child object and the component type Add puts on it under the
        // shared Services parent. BuildExtras later finds WeaponPreview3D, GachaControl and
        // TextNotificationManager by these type names.
        foreach (string t in new[] { "AdsManager", "NativeShare", "ScreenShooter", "RecordShootCameraControl",
                                     "ParseMain", "Promo", "GachaControl", "PushNotificationManager", "TextNotificationManager",
                                     "WeaponPreview3D", "FirebaseStorageControl", "FirebaseRealtimeDatabaseControl" })
            Add(Go(t, services.transform), t);
        GameObject iap = Go("IAPManager");
        iap.AddComponent<IAPManager>();
        GameObject golden = Go("GoldenShopControl");
        golden.AddComponent<GoldenShopControl>();
        GameObject sound = Go("SoundController");
        sound.AddComponent<SoundController>();
        GameObject knifes = Go("KnifesJsonParametrs");
        Set(knifes.AddComponent<KnifesJsonParametrs>(), "enabled", true);
        GameObject es = Go("EventSystem");
        // With an EventSystem in the scene, GameHost's pointer events have an EventSystem.current
        // to be built with.
        es.AddComponent<EventSystem>();
    }

    static Sprite Sprite(string name)
    {
        // The nonpublic flag lets Activator use a non-public parameterless constructor; only the
        // name is set.
        Sprite s = (Sprite)System.Activator.CreateInstance(typeof(Sprite), true);
        s.name = name;
        return s;
    }

    static void BuildGui()
    {
        guiGo = Go("GuiManager");
        gui = guiGo.AddComponent<GuiManager>();
        canvas = Go("Canvas");
        Transform c = canvas.transform;

        // The game starts in the Menu state (the enum's first value): its window is shown,
        // every other window waits inactive.
        gamePlayPanel = Ui("GamePlay", c, false);
        menuPanel = Ui("Menu", c);
        alwaysPanel = Ui("Always", c);
        weaponsPanel = Ui("Weapons", c, false);
        achivPanel = Ui("Achivments", c, false);
        RectTransform about = Ui("About", c, false);
        goldenPanel = Ui("GoldenShop", c, false);
        RectTransform language = Ui("Language", c, false);
        RectTransform settings = Ui("Settings", c, false);
        dailyPanel = Ui("DailyPrize", c, false);
        Set(gui, "gamePlay", gamePlayPanel);
        Set(gui, "menu", menuPanel);
        Set(gui, "always", alwaysPanel);
        Set(gui, "weapons", weaponsPanel);
        Set(gui, "achivments", achivPanel);
        Set(gui, "about", about);
        Set(gui, "goldenShop", goldenPanel);
        Set(gui, "language", language);
        Set(gui, "settings", settings);
        Set(gui, "dailyPrize", dailyPanel);

        RectTransform comboTimer = Ui("ComboTimer", gamePlayPanel);
        comboTimer.sizeDelta = new Vector2(400, 20);
        Set(gui, "comboTimerRect", comboTimer);
        // Anim adds an animator to the object with the state names the game's triggers use.
        Set(gui, "comboTimerAnim", Anim(comboTimer.gameObject, "idle", "enter", "exit"));
        RectTransform down = Ui("DownButtonGroup", alwaysPanel);
        down.anchoredPosition = new Vector2(0, 50);
        Set(gui, "downButtonGroup", down);

        // Target attempts: eight slots.
        List<Image> attempts = new List<Image>();
        List<Text> numbers = new List<Text>();
        Transform att = Go("Attempts", gamePlayPanel).transform;
        Set(gui, "attemptsAnim", Anim(att.gameObject, "idle", "0", "1", "2", "3", "4", "5", "6", "7"));
        for (int i = 0; i < 8; i++)
        {
            Image im = Img("Attempt" + i, att);
            attempts.Add(im);
            numbers.Add(Label("Number", im.transform));
        }
        Set(gui, "attemptsImages", attempts);
        Set(gui, "attemptsNumbers", numbers);

        Set(gui, "coinsText", Label("CoinsText", alwaysPanel));
        Set(gui, "coinsAnim", Anim(Go("CoinsIcon", alwaysPanel), "idle", "anim"));
        Set(gui, "gameModeText", Label("GameModeText", menuPanel));
        Set(gui, "bestText", Label("BestText", gamePlayPanel));
        Text best = Label("BestNumber", gamePlayPanel);
        Set(gui, "bestNumber", best);
        Set(gui, "bestNumberAnim", Anim(best.gameObject, "idle", "boom"));
        Text cur = Label("CurrentNumber", gamePlayPanel);
        Set(gui, "currentNumber", cur);
        Set(gui, "currentNumberAnim", Anim(cur.gameObject, "idle", "boom", "action", "reset"));
        Text curCopy = Label("CurrentNumberCopy", gamePlayPanel);
        Set(gui, "currentNumberAnimCopy", curCopy);
        Set(gui, "currentNumberCopyAnim", Anim(curCopy.gameObject, "idle", "action"));
        Set(gui, "currentText", Label("CurrentText", gamePlayPanel));
        Set(gui, "pointsText", Label("PointsText", gamePlayPanel));
        Text pricing = Label("PricingCount", gamePlayPanel);
        Set(gui, "pricingCount", pricing);
        Set(gui, "pricingCombo", Label("PricingCombo", gamePlayPanel));
        Set(gui, "pricingAnim", Anim(pricing.gameObject, "idle", "enter"));

        // Mode-specific gameplay widgets (switched by Prepare*).
        GameObject arrowUp = Go("ArrowUp", gamePlayPanel, false);
        Set(gui, "arrowUp", arrowUp);
        Set(gui, "arrowUpText", Label("ArrowUpText", arrowUp.transform));
        Set(gui, "arrowUpAnim", Anim(arrowUp, "idle", "enter", "exit"));
        Set(gui, "droneMessage", Go("DroneMessage", gamePlayPanel, false));
        Set(gui, "arrowLeft", Go("ArrowLeft", gamePlayPanel, false));
        Set(gui, "endlessTakeShoot", Go("EndlessTakeShoot", gamePlayPanel, false));
        BuildCounters();

        // Down buttons: their labels are the buttonsText.
        List<Text> buttonTexts = new List<Text>();
        foreach (string b in new[] { "prevModeButton", "nextModeButton", "rewardButton", "aboutButton", "leaderButton",
                                     "shareButton", "collectButton", "bagesButton" })
        {
            // The object name is the member name capitalised, so "prevModeButton" becomes
            // "PrevModeButton". Each label goes to buttonsText in array order. The prev and next
            // labels are also stored in their own fields, so one Text sits in two places.
            GameObject go = Go(char.ToUpper(b[0]) + b.Substring(1), down);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Text label = Label("Text", go.transform);
            buttonTexts.Add(label);
            Set(gui, b, go);
            if (b == "prevModeButton") Set(gui, "prevModeButtonText", label);
            if (b == "nextModeButton") Set(gui, "nextModeButtonText", label);
        }
        Set(gui, "buttonsText", buttonTexts);
        // The weapons and achievements buttons are images rather than Buttons, each with a child
        // sign object that has its own animator.
        Image weaponsButton = Img("WeaponsButton", down);
        Set(gui, "weaponsButtonImage", weaponsButton);
        Set(gui, "buttonWeaponsAnim", Anim(weaponsButton.gameObject, "idle", "anim", "none"));
        Set(gui, "signWeaponsAnim", Anim(Go("SignWeapons", weaponsButton.transform), "idle", "sign", "signNone"));
        Image achivButton = Img("AchievementsButton", down);
        Set(gui, "achievementsButtonImage", achivButton);
        Set(gui, "buttonAchivmentsAnim", Anim(achivButton.gameObject, "idle", "anim", "none"));
        Set(gui, "signAchivmentsAnim", Anim(Go("SignAchivments", achivButton.transform), "idle", "sign", "signNone"));
        Set(gui, "noAdsButton", Go("NoAdsButton", menuPanel));
        Set(gui, "restoreButton", Go("RestoreButton", settings));
        Set(gui, "restoreButton2", Go("RestoreButton2", goldenPanel));
        Set(gui, "activeColor", new Color(1f, 0.8f, 0.2f));
        Set(gui, "nonActiveColor", Color.white);

        // The fade image is created disabled and covers the canvas.
        Image fade = Img("Fade", c);
        fade.enabled = false;
        Set(gui, "fadeImage", fade);
        GameObject smile = Go("Smile", gamePlayPanel);
        Set(gui, "smileImage", smile.AddComponent<Image>());
        Set(gui, "smileAnim", Anim(smile, "idle", "enter", "reset"));
        Set(gui, "shop3dIcon", Go("Shop3dIcon", menuPanel));

        // Tutorial hints: one animator, one state per hint trigger.
        GameObject tutor = Go("Tutor", c);
        tutor.AddComponent<TutorSoundReciever>();
        // Show prints this animator's state whenever it is not "default"; other state names must
        // match the game's hint triggers exactly, including "full5.5".
        Set(gui, "tutorAnim", Anim(tutor, "default", "full1", "full2", "full3", "full4", "full5", "full5.5", "full6",
            "lockMediation", "lockDefault", "endless", "mediation", "trees", "target", "nextTap", "gotoNextMode"));
        GameObject fullTutor = Go("FullTutor", c, false);
        fullTutor.AddComponent<FullTutorSoundReciever>();
        Animator ft = Anim(fullTutor, "begin");
        // The skip state takes a 0.2 length and names "finished" as the state after it, and it
        // carries a DisableFullTutor behaviour. "finished" is then added as a plain state.
        ft.AddState("skip", 0.2f, "finished").behaviours.Add(ScriptableObject.CreateInstance<DisableFullTutor>());
        ft.AddState("finished");
        Set(gui, "fullTutor", fullTutor);

        // The first-launch disclaimer (ButtonSetDisclaimer(false) closes it and starts play).
        GameObject disclaimer = Go("Disclaimer", c, false);
        Label("DisclaimerText", disclaimer.transform, "Do not try this at home! Knife tricks are dangerous. Tap OK to start.");
        Set(gui, "disclaimer", disclaimer);

        // Pop-ups and windows over the screen (closed on their "exit" trigger).
        Transform pops = Go("PopUps", c).transform;
        // PopUp names each object with the member name capitalised. The Find calls below use that
        // form ("NewRecord", "PopUpPromoCode", "PopUpCloudSave"), so renaming an entry here must
        // be matched there.
        foreach (string p in new[] { "popUpReviveToReward", "popUpRestoreComplete", "popUpNoConnection", "popUpNewVersion",
                                     "popUpPromoCode", "popUpCloudSave", "popUpRestoreCloudSave", "popUpWatchingVideoCD",
                                     "popUpPause", "storageAlarm", "newRecord" })
            Set(gui, p, PopUp(char.ToUpper(p[0]) + p.Substring(1), pops));
        GameObject newRecord = pops.Find("NewRecord").gameObject;
        Set(gui, "recordText", Label("RecordText", newRecord.transform));
        Set(gui, "newRecordTextGo", Label("NewRecordLabel", newRecord.transform, "New record!").gameObject);
        Set(gui, "shareReward", Go("ShareReward", newRecord.transform));
        Set(gui, "newRecordShareImage", Img("ShareImage", newRecord.transform));
        Set(gui, "newRecordNotify", Go("NewRecordNotify", gamePlayPanel, false));
        Set(gui, "flash", Go("Flash", c, false));
        Transform promo = pops.Find("PopUpPromoCode");
        Set(gui, "promoResultText", Label("PromoResultText", promo));
        Set(gui, "promoCodeInputField", Go("PromoCodeInputField", promo).AddComponent<InputField>());
        Set(gui, "promoLoading", Go("PromoLoading", promo, false));
        Set(gui, "promoCodeApplyButtonGo", Go("PromoApplyButton", promo));
        Transform cloud = pops.Find("PopUpCloudSave");
        Set(gui, "cloudResultText", Label("CloudResultText", cloud));
        Set(gui, "cloudLoading", Go("CloudLoading", cloud, false));
        Set(gui, "cloudSaveButton", Go("CloudSaveButton", cloud).AddComponent<Button>());
        Set(gui, "cloudDownloadButton", Go("CloudDownloadButton", cloud).AddComponent<Button>());
        Set(gui, "dailyGiftShareImage", Img("DailyGiftShareImage", dailyPanel));

        // Settings and language screens.
        SettingsControl sc = Go("SettingsControl", settings).AddComponent<SettingsControl>();
        // Each settings animator is a child object named after the member, with two states, "on"
        // and "off".
        foreach (string a in new[] { "soundAnimator", "musicAnimator", "dragAnimator", "smileAnimator" })
            Set(sc, a, Anim(Go(a, sc.transform), "on", "off"));
        LanguageControl lc = Go("LanguageControl", language).AddComponent<LanguageControl>();
        ToggleGroup lg = Go("Languages", lc.transform).AddComponent<ToggleGroup>();
        Set(lc, "toggleGroup", lg);
        // The checked colour is opaque orange-yellow (255, 200, 0), and the unchecked colour is
        // opaque grey (160).
        Set(lc, "checkColor", new Color32(255, 200, 0, 255));
        Set(lc, "uncheckColor", new Color32(160, 160, 160, 255));
        // Each language toggle is named after its language and joined to one group. GameHost's
        // toggle command finds it by that name; for example, "toggle German" turns German on.
        foreach (string l in new[] { "English", "Russian", "German", "French", "Spanish", "Italian", "Portuguese", "Japanese",
                                     "Korean", "ChineseSimplified", "ChineseTraditional", "Turkish", "Polish", "Ukrainian" })
        {
            Toggle t = Go(l, lg.transform).AddComponent<Toggle>();
            // The scene's toggle that is on until the saved language's is turned on.
            t.isOn = l == "English";
            t.group = lg;
            Label("Label", t.transform, l);
        }
        GameObject aboutScroll = Go("AboutScroll", about);
        AboutAutoScroll aas = aboutScroll.AddComponent<AboutAutoScroll>();
        RectTransform aboutContent = Ui("Content", aboutScroll.transform);
        // The credits content starts 800 units below its anchor. The curve below rises from 0 at
        // time 0 to 1 at time 20, with pauses of 1 before and 2 after.
        aboutContent.anchoredPosition = new Vector2(0, -800);
        Set(aas, "rect", aboutContent);
        Set(aas, "curve", new AnimationCurve(new Keyframe(0, 0, 0.05f, 0.05f), new Keyframe(20, 1, 0.05f, 0.05f)));
        Set(aas, "pauseStart", 1f);
        Set(aas, "pauseAfterScroll", 2f);
        GameObject logo = Go("Logo", about);
        LogoControl logoControl = logo.AddComponent<LogoControl>();
        Anim(logo, "idle", "tap");
        // The logo's curve overshoots to 1.1 at 0.4 and settles at 1 at 0.6; speed is 10, and each
        // axis has a maximum angle of 30.
        Set(logoControl, "curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.4f, 1.1f), new Keyframe(0.6f, 1f)));
        Set(logoControl, "speed", 10f);
        foreach (string f in new[] { "maxAngleX", "maxAngleY", "maxAngleZ" }) Set(logoControl, f, 30f);

        // The swipe area: off until play starts (GameManager.SetClickDetector).
        clickDetectorGo = Go("ClickDetector", c, false);
        ClickDetector cd = clickDetectorGo.AddComponent<ClickDetector>();
        // DragHelper sits on the ClickDetector's object, so each simulated tap or swipe also
        // reaches it when enabled.
        Set(cd, "dragHelper", clickDetectorGo.AddComponent<DragHelper>());
        Set(gameManager, "clickDetector", clickDetectorGo);
    }

    /// <summary>Scene parts of the components written for the game's missing classes.</summary>
    static void BuildExtras()
    {
        // FindSceneObject finds this component among the services made in BuildGameManager, so
        // that step must come first. The preview is inactive under the weapons panel, with one
        // inactive child per name from WeaponNames.
        Component preview = (Component)GameHost.FindSceneObject("WeaponPreview3D");
        GameObject view = Go("Preview", weaponsPanel, false);
        Transform ws = Go("PreviewWeapons", view).transform;
        foreach (string name in WeaponNames()) Go(name, ws, false);
        Set(preview, "preview", view);
        Set(preview, "weapons", ws);
        Set(preview, "closedMark", Go("ClosedMark", view, false));
        Set(preview, "selectedMark", Go("SelectedMark", view, false));

        Component gacha = (Component)GameHost.FindSceneObject("GachaControl");
        Set(gacha, "counterText", Label("GachaCounter", menuPanel));
        Set(gacha, "readyMark", Go("GachaReady", menuPanel, false));

        Component notes = (Component)GameHost.FindSceneObject("TextNotificationManager");
        GameObject n = Go("Notification", canvas.transform, false);
        Anim(n, "idle", "enter", "exit");
        Set(notes, "notification", n);
        Set(notes, "notificationText", Label("NotificationText", n.transform));
        Set(notes, "notificationIcon", Go("NotificationIcon", n));

        GameObject holder = Go("DroneControl");
        DroneControl dc = holder.AddComponent<DroneControl>();
        // The drone starts inactive, with a kinematic body and a 6 by 2 by 4 box. Its
        // OnCollisionReciever is pointed at the DroneControl, and its chest hangs 2 units below.
        GameObject drone = Go("Drone", holder, false, "Drone");
        drone.AddComponent<Rigidbody>().isKinematic = true;
        Box(drone, Vector3.zero, new Vector3(6, 2, 4));
        Set(drone.AddComponent<OnCollisionReciever>(), "reciever", dc);
        GameObject chest = Go("DroneChest", drone, true, "DroneChest");
        chest.transform.localPosition = new Vector3(0, -2, 0);
        Box(chest, Vector3.zero, new Vector3(2, 2, 2));
        Set(dc, "drone", drone);
        Set(dc, "chest", chest);
        Set(gameManager, "droneControl", dc);
    }

    /// <summary>Combo bars (Meditation), the endless prize and the target chest counters.</summary>
    static void BuildCounters()
    {
        // The combo, endless-prize and target-chest counters have 8, 10 and 8 bar children under
        // "Bars". Each counter's barsParent is set, and each counter is registered on GameManager.
        // Golden rush starts active, with its banner label created inactive.
        GameObject zen = Go("ZenCombo", gamePlayPanel, false);
        Set(gui, "zenCombo", zen);
        Anim(zen, "idle", "shoot", "goldenRush");
        UI.ZenComboCounterBarControl zc = zen.AddComponent<UI.ZenComboCounterBarControl>();
        Transform zbars = Go("Bars", zen).transform;
        for (int i = 0; i < 8; i++) Ui("Bar" + i, zbars);
        Set(zc, "barsParent", zbars);
        Set(gameManager, "zenComboCounterBarControl", zc);
        GameObject rush = Go("GoldenRush", gamePlayPanel);
        UI.GoldenRushControl gr = rush.AddComponent<UI.GoldenRushControl>();
        Set(gr, "banner", Label("GoldenRushBanner", rush.transform, "Golden rush!", false).gameObject);
        Set(gameManager, "goldenRushControl", gr);

        GameObject endless = Go("EndlessPrize", gamePlayPanel, false);
        Set(gui, "endlessPrize", endless);
        EndlessPrizeCounterControl epc = endless.AddComponent<EndlessPrizeCounterControl>();
        Transform bars = Go("Bars", endless).transform;
        for (int i = 0; i < 10; i++) Ui("Bar" + i, bars);
        Set(epc, "barsParent", bars);
        Set(gameManager, "endlessPrizeCounterControl", epc);

        GameObject chest = Go("TargetChest", gamePlayPanel, false);
        Set(gui, "targetChest", chest);
        TargetChestCounterControl tcc = chest.AddComponent<TargetChestCounterControl>();
        Transform tbars = Go("Bars", chest).transform;
        for (int i = 0; i < 8; i++) Ui("Bar" + i, tbars);
        Set(tcc, "barsParent", tbars);
        Set(gameManager, "targetChestCounterControl", tcc);
    }
}
