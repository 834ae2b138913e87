/*
 * Drives the game loop: Awake finds the scene's other managers and subscribes to EventManager
 * events, and gameState then moves between Menu, GamePlay and GameOver as the knife is swiped,
 * turned, thrusted or hits a target. Scores are kept per game mode (Endless, Meditation, Trees,
 * Target) in CurrentNumberStat, which is shown, and actualCurrentNumberStat, which is used for
 * records; SaveStats promotes them to best values in playerData. Coins live in playerData.coins
 * behind the Coins property, which also refreshes the GUI and the shop. Coroutines handle the
 * timed parts: combo windows, the golden-rush countdown, auto-banking of Meditation points, an
 * idle tutorial prompt and a five-second fallback that forces game over. Five save records are
 * loaded in Awake, with a binary fallback for the first, and written back on menu entry, mode
 * switches, throttled restarts and focus loss.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UI;

using Assets.Scripts.Utilities;
using Assets.Scripts.Tools;

public class GameManager : MonoBehaviour
{
    public const float coordToHeightRatio = 30f;

    /// <summary>
    /// These cached WaitForSeconds objects are reused by every coroutine instead of allocating a
    /// new one at each yield.
    /// </summary>
    private WaitForSeconds wait5s = new WaitForSeconds(5);
    private WaitForSeconds wait3s = new WaitForSeconds(3);
    private WaitForSeconds wait2s = new WaitForSeconds(2);
    private WaitForSeconds wait1s = new WaitForSeconds(1);
    private WaitForSeconds wait05s = new WaitForSeconds(0.5f);

    private string meditationBestText = "best series";
    private string endlessBestText = "total";
    private string treesBestText = "best height";
    private string targetBestText = "best score";

    /// <summary>
    /// Main save record, stored as "save1". It holds coins, best scores, tutorial flags and ad and
    /// purchase flags.
    /// </summary>
    [HideInInspector]
    public PlayerData playerData;

    /// <summary>
    /// These records are stored as "save2" to "save5" in order. playerDataU1 gates smiles in
    /// SetSmile, and playerDataU2 holds the rewarded-video quota and timing.
    /// </summary>
    [HideInInspector]
    public PlayerDataU1 playerDataU1;

    [HideInInspector]
    public PlayerDataU2 playerDataU2;

    [HideInInspector]
    public PlayerDataU3 playerDataU3;

    [HideInInspector]
    public PlayerDataU4 playerDataU4;

    /// <summary>
    /// The JSON manager writes every record; the binary one is only used as a read fallback for
    /// "save1" in LoadPlayerData.
    /// </summary>
    DataManager dataManagerJson;
    DataManager dataManagerBin;
    /// <summary>
    /// Set in LoadPlayerData together with both managers, so SavePlayerData must not run before
    /// LoadPlayerData.
    /// </summary>
    string playerDataPath;

    /// <summary>
    /// Many handlers return early unless this matches the state they expect, and GameOver uses it
    /// so that it runs only once per round.
    /// </summary>
    [HideInInspector]
    public GameState gameState;

    /// <summary>
    /// These handles let each Stop method cancel one specific coroutine. StopAllCoroutines also
    /// ends them, but leaves the handles set.
    /// </summary>
    Coroutine comboECoroutine;
    Coroutine idleTutorCoroutine;
    Coroutine antiBugCoroutine;
    Coroutine comboBarsCoroutine;
    Coroutine setPointsCoroutine;

    /// <summary>
    /// Inspector flag. When it is set, finishing the new-modes tutorial in NextTutor grants coins
    /// and the purchase unlocks.
    /// </summary>
    [SerializeField]
    bool DEMONSTRATION;

    public int SessionCount { get { return playerData.gameVisit; } }

    public int ShareNewRecordReward { get { return shareNewRecordReward; } }

    /// <summary>
    /// Indexed from 1 by ChangeWeapon, so weapon index 1 selects weapons[0].
    /// </summary>
    [SerializeField]
    Transform[] weapons;
    /// <summary>
    /// SetSmile picks from these pools at random, so each pool must hold at least one sprite
    /// whenever it can be chosen.
    /// </summary>
    [SerializeField]
    Sprite[] goodSmiles;
    [SerializeField]
    Sprite[] badSmiles;
    [SerializeField]
    Sprite[] veryBadSmiles;

    /// <summary>
    /// Read only once, in Start, into waitIdleTutor; changing it later has no effect on the idle
    /// delay.
    /// </summary>
    [SerializeField]
    float idleTutorPause;
    /// <summary>
    /// Minimum Trees score (CurrentNumberStat) at which AutoRestart offers a revive instead of
    /// restarting.
    /// </summary>
    [SerializeField]
    int treesReviveAvailableHeight;
    [SerializeField]
    int shareNewRecordReward;
    [SerializeField]
    Material goldMaterial;
    [SerializeField]
    Material standartMaterial;
    [SerializeField]
    Material unlitMaterial;
    [SerializeField]
    ZenComboCounterBarControl zenComboCounterBarControl;
    [SerializeField]
    EndlessPrizeCounterControl endlessPrizeCounterControl;
    [SerializeField]
    TargetChestCounterControl targetChestCounterControl;
    [SerializeField]
    GoldenRushControl goldenRushControl;
    [SerializeField]
    PointsControl pointsControl;
    /// <summary>
    /// Turned on in GameStart and off in Menu through SetClickDetector.
    /// </summary>
    [SerializeField]
    GameObject clickDetector;
    [SerializeField]
    DroneControl droneControl;

    /// <summary>
    /// All of these are cached from the selected weapon in ChangeWeapon and stay null until its
    /// first call; Menu, PrepareWeapon and the points-text calls use them without a null check.
    /// </summary>
    Transform curWeapon;
    Rigidbody curWeaponRig;
    Renderer curWeaponRender;
    GameObject curGoldenRushParticlesGo;
    KnifeControl curWeaponKnifecontrol;
    /// <summary>
    /// Renderers that switch between the gold and standard materials; ChangeWeapon resets the list
    /// to just the weapon's own renderer.
    /// </summary>
    List<Renderer> curWeaponSwapedRenderers;

    int curWeaponIndex;

    GuiManager guiManager;
    Generator generator;
    ShopManager shopManager;
    AchivmentsManager achivmentsManager;
    AdsManager adsManager;
    CameraControl cameraControl;
    ParticlesManager particlesManager;
    SoundController soundController;
    ScreenShooter screenShooter;
    RecordShootCameraControl recordShootCameraControl;
    ParseMain parseMain;
    GoldenShopControl goldenShopControl;
    GachaControl gachaControl;
    FirebaseStorageControl firebaseStorageControl;

    /// <summary>
    /// Knife pose recorded at the last Trees thrust; ReviveReward puts the knife back here.
    /// </summary>
    private Vector3 lastKnifePos;
    private Quaternion lastKnifeRot;

    /// <summary>
    /// True while StartComboBars runs. While it is true, CheckComboBars adds no bars.
    /// </summary>
    private bool inZenCombo;
    /// <summary>
    /// Cleared by Restart and KnifeTarget and set again by the next swipe, so TurnKnife ignores
    /// turns until the player has thrown.
    /// </summary>
    private bool afterRestartKnifeSwiped;
    /// <summary>
    /// Makes ShowBanner alternate between caching a banner and showing it.
    /// </summary>
    private bool bannerIsReady;
    private bool completeDrag;
    /// <summary>
    /// Deferred popup flag: the popup is shown at the next Menu call once no modal window is open.
    /// </summary>
    private bool needNewVersion;
    private bool lockPause;
    private bool needCloudRestore;

    /// <summary>
    /// Time.time of the last auto save. It starts at 0, so the first AutoSave made more than ten
    /// seconds into the session writes.
    /// </summary>
    private float autoSaveTime;

    /// <summary>
    /// Tutorial counters kept only for this session; they are not saved.
    /// </summary>
    private int countToNextTapTutor;
    private int countToGoNextModeTutor;
    /// <summary>
    /// Number of revives in the current round. Restart resets it, and AutoRestart offers no revive
    /// from 3 on.
    /// </summary>
    private int reviveCount;
    /// <summary>
    /// Copy of actualCurrentNumberStat taken at each swipe and by the auto-bank. Meditation banks
    /// coins from it and checks records against it.
    /// </summary>
    private int lastCurrentNumberStat;
    private int actualCurrentNumberStat;
    /// <summary>
    /// Set to 1 on a thrust and to 0 by ResetStats, and passed to the GUI with the turn count.
    /// </summary>
    private int combo;
    /// <summary>
    /// Multiplier on Meditation points: 1 normally and 2 during golden rush.
    /// </summary>
    private int comboRatio;
    private int sessionMaxHeight;
    /// <summary>
    /// Set to 1, 2 or 3 from the weapon's CoinsRatio; it multiplies Meditation and Target points.
    /// </summary>
    private int coinsMultiplier;

    #region Properties

    private int attempt;

    public int Attempt
    {
        get { return attempt; }
        set
        {
            // The chest counter is redrawn only on a real change, so assigning the current value
            // does nothing.
            if (value != attempt)
            {
                attempt = value;
                targetChestCounterControl.SetChestCounter(attempt);
            }
        }
    }

    private int price;

    private int Price
    {
        get
        {
            return price;
        }
        set
        {
            
            // Replacing one nonzero price with another refunds the old price into Coins first. For
            // example, price 50 set to 80 adds 50 coins and then stores 80. Setting to or from 0
            // only stores the value.
            if (price != 0 && value != 0)
            {
                
                Coins += price;
            }
            price = value;
        }
    }

    private int points;

    private int Points
    {
        get { return points; }
        set
        {
            points = value;
            // A zero is stored but not sent to the GUI, so resetting to 0 leaves the shown points
            // in place until guiManager.ResetPoints runs, as it does in GameOver.
            if (value != 0)
            {
                guiManager.SetPoints(points);
            }
        }
    }

    private int comboBars;

    private int ComboBars
    {
        get
        {
            return comboBars;
        }
        set
        {
            comboBars = value;
            // Every assignment redraws the bar counter, including each per-second decrement in
            // StartComboBars.
            zenComboCounterBarControl.SetComboCounter(comboBars);
        }
    }

    private int knifeTurn;

    private int KnifeTurn
    {
        get { return knifeTurn; }
        set
        {
            if (value != knifeTurn)
            {
                knifeTurn = value;
                // Outside GamePlay any change shows the failed turn count. GameOver resets this to
                // 0 after setting its state, so it always takes that branch.
                if (gameState == GameState.GamePlay)
                {
                    guiManager.SetTurnCount(KnifeTurn, combo);
                }
                else
                {
                    guiManager.FailTurnCount();
                }
            }
        }
    }

    public int Coins
    {
        // Backed by playerData.coins, so the balance is part of the save. Every assignment redraws
        // the coins and recalculates what the shop can afford.
        get { return playerData.coins; }
        set
        {
            playerData.coins = value;
            guiManager.SetCoins(value);
            shopManager.RecalcAvailable(value);
        }
    }

    private int currentNumberStat;

    public int CurrentNumberStat
    {
        get { return currentNumberStat; }
        set
        {
            // The changed flag tells the GUI whether the number really changed, so it can animate
            // only then; the value is redrawn either way.
            bool changed = false;
            if (currentNumberStat != value) { changed = true; }

            currentNumberStat = value;
            
            guiManager.SetCurrentNumber(currentNumberStat, changed );
        }
    }

    public int GetActualNumberStat()
    {
        return actualCurrentNumberStat;
    }


    public float TreesFlagHeight
    {
        get { return playerData.treesFlagHeight; }
        set
        {
            if (value != playerData.treesFlagHeight) { playerData.treesFlagHeight = value; }
        }
    }

    public bool CompleteDrag
    {
        get { return completeDrag; }
        set { completeDrag = value; }
    }

    public bool LockPause
    {
        get { return lockPause; }
        set { lockPause = value; }
    }

    public bool NeedCloudRestore
    {
        get { return needCloudRestore; }
        set { needCloudRestore = value; }
    }

    #endregion

    /// <summary>
    /// Managers are found before LoadPlayerData because loading ends with
    /// generator.LoadEndlessParams. The swipe-tutorial check and CheckLanguage both need the loaded
    /// playerData.
    /// </summary>
    void Awake()
    {
        guiManager = FindObjectOfType<GuiManager>();
        generator = FindObjectOfType<Generator>();
        shopManager = FindObjectOfType<ShopManager>();
        adsManager = FindObjectOfType<AdsManager>();
        cameraControl = FindObjectOfType<CameraControl>();
        particlesManager = FindObjectOfType<ParticlesManager>();
        soundController = FindObjectOfType<SoundController>();
        screenShooter = FindObjectOfType<ScreenShooter>();
        recordShootCameraControl = FindObjectOfType<RecordShootCameraControl>();
        parseMain = FindObjectOfType<ParseMain>();
        goldenShopControl = FindObjectOfType<GoldenShopControl>();
        gachaControl = FindObjectOfType<GachaControl>();
        achivmentsManager = FindObjectOfType<AchivmentsManager>();
        firebaseStorageControl = FindObjectOfType<FirebaseStorageControl>();

        // Handlers are added here and removed in OnDestroy; a second GameManager in the scene
        // would handle every event twice.
        EventManager.onGamePlay += GameStart;
        EventManager.onSetWeapon += SetWeapon;
        EventManager.onGameOver += OnGameOver;
        EventManager.onRestart += Restart;
        EventManager.onMenu += Menu;
        EventManager.onKnifeTurned += TurnKnife;
        EventManager.onChangeWeapon += ChangeWeapon;
        EventManager.onFirstGeneration += PrepareWeapon;
        EventManager.onSwitchMode += SwitchMode;
        EventManager.onKnifeTarget += KnifeTarget;
        EventManager.onKnifeThrusted += KnifeThrusted;
        EventManager.onContinueTarget += CalcTargetStats;
        EventManager.onKnifeSwiped += OnKnifeSwiped;

        EventManager.onFullTutorFinished += Tutor;
        EventManager.onKnifeRevive += Revive;

        gameState = GameState.Menu;

        EventSystem eventSystem = FindObjectOfType<EventSystem>();

        if (eventSystem != null)
        {
            // The drag threshold scales with screen DPI using integer maths: at 420 dpi it is 15 *
            // 420 / 210 = 30 pixels, and at any DPI below 14 it is 0.
            eventSystem.pixelDragThreshold = 15 * (int)Screen.dpi / 210;
        }

        Input.multiTouchEnabled = false;

        LoadPlayerData();

        // A save still in the first swipe tutorial is replaced by defaults, written out and loaded
        // again, so progress from before the tutorial ends does not carry over; only the main
        // record is reset here.
        if (playerData.swipeTutor)
        {
            ResetPlayerData();
            SavePlayerData();
            LoadPlayerData();
        }

        LoadShopData();
        LoadAchievementsData();
        AnalyticsManager.Instance.Init();

        curWeaponSwapedRenderers = new List<Renderer>();

        needNewVersion = false;

        CheckLanguage();
    }

    /// <summary>
    /// Also removes DisableTutor, which IdleTutor may have added; removing a handler that is not
    /// subscribed leaves a C# event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.onGamePlay -= GameStart;
        EventManager.onSetWeapon -= SetWeapon;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onRestart -= Restart;
        EventManager.onMenu -= Menu;
        EventManager.onKnifeTurned -= TurnKnife;
        EventManager.onChangeWeapon -= ChangeWeapon;
        EventManager.onFirstGeneration -= PrepareWeapon;
        EventManager.onSwitchMode -= SwitchMode;
        EventManager.onKnifeTarget -= KnifeTarget;
        EventManager.onKnifeThrusted -= KnifeThrusted;
        EventManager.onContinueTarget -= CalcTargetStats;
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onKnifeSwiped -= DisableTutor;
        EventManager.onFullTutorFinished -= Tutor;
        EventManager.onKnifeRevive -= Revive;
    }

    void Start()
    {
        // Assigning the loaded balance to itself pushes it to the GUI and the shop, which loading
        // alone does not do.
        Coins = playerData.coins;
        waitIdleTutor = new WaitForSeconds(idleTutorPause);

        if(playerData.swipeTutor)
        {
            guiManager.ButtonSetDisclaimer(true);
        }

        // With a starting value of 10, the first ten ShowAds calls only count down, and the
        // eleventh shows an ad.
        adsCD = 10;
    }

    void Menu()
    {
        SetClickDetector(false);

        StopAntiBugRestart();
        StopCombobarsCoroutine();
        StopAutoSetPoints();

        guiManager.ChangeState(GuiState.Menu);

        gameState = GameState.Menu;

        // curWeapon must already be set by ChangeWeapon when the menu opens.
        curWeapon.gameObject.SetActive(false);

        particlesManager.SetContainers(null);

        // The deferred popups are checked after the GUI has switched to Menu, because both require
        // the Menu state.
        IsNeedNewVersionPopUp();
        IsNeedCloudRestorePopUp();

        SavePlayerData();
    }

    /// <summary>
    /// Sets up a round in order: GUI state, camera, particles, a stats reset followed by the
    /// best-score display, level generation and tutorials, then enables the click detector. The
    /// closing GC.Collect forces a full collection before play starts.
    /// </summary>
    void GameStart()
    {
        if (guiManager.GetCurrentGuiState() != GuiState.GamePlay)
        {
            guiManager.ChangeState(GuiState.GamePlay);
            gameState = GameState.GamePlay;
        }

        SetModeParams();

        cameraControl.SetParametrs(true);

        particlesManager.SetContainers(generator.mode);

        ResetStats();
        SetStats();
        generator.GenerateStart();

        Tutor();

        SetIdleTutor();

        StopCombobarsCoroutine();
        CheckWeaponMaterial();
        SetClickDetector();

        GC.Collect();
    }

    void GameOver()
    {
        // A second game-over signal in the same round returns here, so stats, coins and the
        // auto-restart are applied once.
        if (gameState == GameState.GameOver ) { return; }

        gameState = GameState.GameOver;

        SetSmile();

        switch (generator.mode)
        {
            case GameMode.Endless:
                break;
            case GameMode.Meditation:
                SaveStats();
                // Meditation pays lastCurrentNumberStat, the score at the last swipe, as coins and
                // then clears both counters.
                SetMoney(lastCurrentNumberStat);
                if(lastCurrentNumberStat == 0 )
                {
                    // Zeroing the field first makes the property see no change, so when nothing
                    // was banked the GUI redraws 0 without animating.
                    currentNumberStat = 0;
                }
                CurrentNumberStat = 0;
                actualCurrentNumberStat = 0;
                break;
            case GameMode.Trees:
                SaveStats();
                break;
            case GameMode.Target:
                SaveStats();
                // Clears only the field; the GUI keeps its last number until the property is next
                // assigned.
                currentNumberStat = 0;
                break;
        }

        // gameState is already GameOver here, so the KnifeTurn setter shows the failed turn count.
        KnifeTurn = 0;
        Points = 0;
        
        guiManager.ResetPoints();

        StopCombobarsCoroutine();
        CheckWeaponMaterial();
		StopAntiBugRestart();

        StartCoroutine(AutoRestart());

        NextModeTutor();
    }

    /// <summary>
    /// After half a second, a Trees round high enough, with fewer than three revives, a loaded
    /// video and video quota left, offers a revive; any other round restarts. For example, with a
    /// threshold of 10, a score of 12 and reviveCount 1, the revive popup opens. CheckVideoLimit
    /// comes last, so its quota refill only runs when every earlier condition holds.
    /// </summary>
    IEnumerator AutoRestart()
    {
        yield return wait05s;

        if (
             generator.mode == GameMode.Trees &&
             CurrentNumberStat >= treesReviveAvailableHeight &&
             reviveCount < 3 &&
             IsRewardedVideoLoaded() &&
             CheckVideoLimit()
            )
        {
            ReviveToReward();
        }
        else
        {
            EventManager.Restart();
        }
    }

    IEnumerator ContinueTarget()
    {
        yield return wait1s;

        EventManager.ContinueTarget();
    }

    void Restart()
    {
        StopAntiBugRestart();

        // This also ends AutoRestart, the idle tutorial and golden rush, but the handles stay set.
        // It runs before the Menu check, so a Restart while in the menu still stops every
        // coroutine.
        StopAllCoroutines();

        if (gameState == GameState.Menu ) { return; }

        guiManager.ChangeState(GuiState.GamePlay);

        gameState = GameState.GamePlay;

        reviveCount = 0;

        afterRestartKnifeSwiped = false;

        switch (generator.mode)
        {
            case GameMode.Endless:
                // Endless keeps its running number and Attempt across restarts; only the per-throw
                // counters are cleared.
                ResetStats(false);                
                break;
            case GameMode.Meditation:
                ResetStats();
                break;
            case GameMode.Trees:
                ResetStats();
                // Shows the height still needed to reach the best; with best 25 and current 0 the
                // arrow shows 25.
                guiManager.SetTreesArrowUp((int)playerData.treesMaxHeight - currentNumberStat);
                break;
            case GameMode.Target:
                ResetStats();
                guiManager.PrepareTargetAttemt();
                break;
        }

        // Passing true here is the only way the buy-new-knife tutorial step can be reached.
        NextTutor(true);
        SetIdleTutor();

        // AutoSave is throttled to at most one save every ten seconds, so rapid restarts do not
        // write each time.
        AutoSave();

        GC.Collect();
    }

    /// <summary>
    /// Restart resets the stats again, and SetStats then shows the new mode's best. Each switch
    /// also counts down the ads cooldown and saves.
    /// </summary>
    void SwitchMode(bool next)
    {
        guiManager.ResetTurnCount();
        guiManager.ResetSmile();
        guiManager.SetNewRecordNotify(false);

        cameraControl.SetParametrs(true);

        SetModeParams();
        ResetStats();
        Restart();
        SetStats();
        StopCombobarsCoroutine();
        StopAutoSetPoints();
        CheckWeaponMaterial();

        DisableModsTapTutor();

        Tutor();

        SetIdleTutor();

        ShowAds();

        SavePlayerData();
    }

    void SetModeParams()
    {
        GameMode mode = generator.mode;

        particlesManager.SetContainers(mode);
        

        // Every mode's GUI is hidden first, so only the selected mode's panel stays visible.
        guiManager.ResetTargetAttempt();

        guiManager.PrepareTrees(false);
        guiManager.PrepareZen(false);
        guiManager.PrepareEndless(false);
        guiManager.PrepareTarget(false);

        switch (mode)
        {
            case GameMode.Meditation:
                guiManager.PrepareZen();
                break;
            case GameMode.Endless:
                guiManager.PrepareEndless();
                GeneratorEndlessTVInit();
                break;
            case GameMode.Trees:
                guiManager.PrepareTrees();
                break;
            case GameMode.Target:
                guiManager.PrepareTargetAttemt();
                guiManager.PrepareTarget();
                break;
        }
    }

    /// <summary>
    /// Cancels the combo timer and any pending auto-bank, hides the tutorial and arms the
    /// five-second game-over fallback. It also copies the score at the moment of the swipe into
    /// lastCurrentNumberStat.
    /// </summary>
    void OnKnifeSwiped(ref float value)
    {
        CheckComboTime();
        DisableTutor();
        StartAntiBugRestart();
        StopAutoSetPoints();

        afterRestartKnifeSwiped = true;

        playerData.firstSwipeKnife = false;

        lastCurrentNumberStat = actualCurrentNumberStat;
    }

    void KnifeThrusted(Vector3 pos, bool newThrust)
    {
        // A thrust cancels the game-over fallback that the swipe started.
        StopAntiBugRestart();

        switch (generator.mode)
        {
            case GameMode.Endless:
                
                // Only a thrust into a new platform counts; it adds generator.GetThrustRange() to
                // the Endless total, which SaveStats then shows. A repeated thrust only sets combo
                // to 1.
                if(newThrust)
                {
                    int thrustRange = generator.GetThrustRange();
                    pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center, curWeaponRig.angularVelocity.z , thrustRange, PoinsType.Thrust, generator.mode);
                    endlessPrizeCounterControl.SetPrizeCounter();

                    playerData.endlessTotalObjects += thrustRange;
                    SaveStats();

                    SetSmile();

                    GeneratorEndlessTVInit();
                }
                else
                {
                    combo = 1;
                }

                break;
            case GameMode.Meditation:
                guiManager.ApplyPoints();
                pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center, curWeaponRig.angularVelocity.z, coinsMultiplier * comboRatio, PoinsType.Thrust, generator.mode);

                // A new best takes a record screenshot, except while the new-modes tutorial is
                // still pending.
                if(actualCurrentNumberStat > playerData.meditationMaxThrust && !playerData.newModsTutor)
                {
                    recordShootCameraControl.PrepareCamera();
                    guiManager.SetRecordText(actualCurrentNumberStat);
                    screenShooter.TakeScreenshoot();
                }

                combo = 1;
                CheckComboBars();

                // Starts the three-second auto-bank; the next swipe cancels it through
                // StopAutoSetPoints.
                AutoSetPoints();

                SetSmile();

                break;
            case GameMode.Trees:
                // Height in units of 30 world units, using integer division: y 95 rounds to 95 and
                // gives 3. The gain text only appears for a new session maximum; with height 3 and
                // a current score of 1 it shows 2.
                int height = Mathf.RoundToInt(pos.y) / 30;
                int difference = height - actualCurrentNumberStat;
                
                if (difference > 0 && sessionMaxHeight < height)
                {
                    pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center, curWeaponRig.angularVelocity.z, difference, PoinsType.Thrust, generator.mode);
                    
                    sessionMaxHeight = height;

                    if (actualCurrentNumberStat > playerData.treesMaxHeight)
                    {
                        recordShootCameraControl.PrepareCamera();
                        guiManager.SetRecordText(actualCurrentNumberStat);
                        screenShooter.TakeScreenshoot();
                    }
                }

                SetSmile();
                guiManager.SetTreesArrowUp((int)playerData.treesMaxHeight - currentNumberStat);

                // The pose is recorded only on Trees thrusts, so a revive returns to the last
                // platform reached.
                lastKnifePos = curWeapon.position;
                lastKnifeRot = curWeapon.rotation;

                break;
            case GameMode.Target:
                break;
        }

        // Every mode resets the turn counter on a thrust.
        KnifeTurn = 0;
        NextTutor();
        SetIdleTutor();
    }

    void TurnKnife()
    {
        if (gameState != GameState.GamePlay ) { return; }

        // Turns are ignored until the first swipe after a restart or target hit.
        if (!afterRestartKnifeSwiped) { return; }

        SoundManager.Play("pointsTurn");

        if (generator.mode == GameMode.Meditation)
        {
            KnifeTurn++;

            // Each Meditation turn shows coinsMultiplier * comboRatio points; an x2 weapon during
            // golden rush shows 4.
            pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center ,curWeaponRig.angularVelocity.z, coinsMultiplier * comboRatio, PoinsType.Turn, generator.mode);
        }

    }

    void SetStats(bool anim = false)
    {
        switch (generator.mode)
        {
            case GameMode.Endless:
                guiManager.SetBestNumber(playerData.endlessTotalObjects, anim);
                break;
            case GameMode.Meditation:
                guiManager.SetBestNumber(playerData.meditationMaxThrust, anim);
                break;
            case GameMode.Trees:
                // The Trees best is a float and is shown truncated to an int.
                guiManager.SetBestNumber((int)playerData.treesMaxHeight, anim);
                break;
            case GameMode.Target:
                guiManager.SetBestNumber(playerData.targetMaxCombo, anim);
                break;
        }
    }

    void SaveStats()
    {
        switch (generator.mode)
        {
            case GameMode.Endless:
                SetStats(true);
                break;
            case GameMode.Meditation:
                // Meditation checks lastCurrentNumberStat, the score at the last swipe; Trees and
                // Target check actualCurrentNumberStat. Endless only redisplays its best, because
                // KnifeThrusted already adds to the total directly.
                if(lastCurrentNumberStat > playerData.meditationMaxThrust)
                {
                    playerData.meditationMaxThrust = lastCurrentNumberStat;
                    SetStats(true);

                    if (!playerData.newModsTutor)
                    {
                        guiManager.SetNewRecordNotify(true);
                    }
                }

                break;
            case GameMode.Trees:
                if (actualCurrentNumberStat > playerData.treesMaxHeight)
                {
                    playerData.treesMaxHeight = actualCurrentNumberStat;
                    SetStats(true);

                    if (!playerData.newModsTutor)
                    {
                        guiManager.SetNewRecordNotify(true);
                    }
                }

                break;
            case GameMode.Target:
                if (actualCurrentNumberStat > playerData.targetMaxCombo)
                {
                    playerData.targetMaxCombo = actualCurrentNumberStat;
                    SetStats(true);

                    if (!playerData.newModsTutor)
                    {
                        guiManager.SetNewRecordNotify(true);
                    }
                }

                break;
        }
    }

    void ResetStats(bool resetCurrentNumberStat = true )
    {
        // Writing the field skips the KnifeTurn setter, so no turn GUI update fires.
        knifeTurn = 0;
        combo = 0;
        Points = 0;
        ComboBars = 0;
        comboRatio = 1;
        sessionMaxHeight = 0;

        // Passing false keeps the score and Attempt; Endless restarts and Target continuations use
        // this.
        if (resetCurrentNumberStat)
        {
            // The field is zeroed first so that the property sees no change and the GUI redraws 0
            // without animating.
            currentNumberStat = 0;
            CurrentNumberStat = 0;
            actualCurrentNumberStat = 0;

            Attempt = 0;
        }

        guiManager.SetCurrentText(string.Empty);
    }

    public void SetPricing()
    {
        // The refund branch in Price is skipped when the new value is 0, so the price is added to
        // Coins only once.
        Coins += Price;
        Price = 0;
    }

    public void SetPoints()
    {
        // Moves the accumulated points into the shown number and clears them.
        CurrentNumberStat += Points;
        Points = 0;
    }

    public void SetSmile( bool playGood = false )
    {
        // No smile appears while the buy-new-knife tutorial is pending or when smiles are turned
        // off in playerDataU1.
        if (playerData.buyNewKnifeTutor || !playerDataU1.smile ) { return; }

        GameMode mode = generator.mode;

        if (gameState == GameState.GamePlay)
        {
            // During play a good smile shows when one is requested, after a streak of five or more
            // game overs, or at every nonzero multiple of 10 shown. Any call during play ends the
            // streak.
            if( playGood || smileGameOverCount >= 5 || (CurrentNumberStat % 10 == 0 && CurrentNumberStat != 0 ) )
            {
                guiManager.SetSmile(goodSmiles[UnityEngine.Random.Range(0, goodSmiles.Length)]);
                SoundManager.Play("smileGood");
            }

            smileGameOverCount = 0;
        }
        else if(gameState == GameState.GameOver )
        {
            smileGameOverCount++;

            // At game over, every tenth game over in a row, or a shown score above 30 outside
            // Endless, gives a very bad smile. The fifth in a row, a score above 10 outside
            // Endless, or Meditation ending at 7 bars gives a bad one. For example, a streak of 5
            // with a score of 3 gives a bad smile.
            if (smileGameOverCount % 10 == 0 || (mode != GameMode.Endless && CurrentNumberStat > 30 ) )
            {
                guiManager.SetSmile(veryBadSmiles[UnityEngine.Random.Range(0, veryBadSmiles.Length)]);
                SoundManager.Play("smileVeryBad");
            }

            else if (smileGameOverCount == 5 || ((mode != GameMode.Endless && CurrentNumberStat > 10) || (mode == GameMode.Meditation && ComboBars == 7)) )
            {
                guiManager.SetSmile(badSmiles[UnityEngine.Random.Range(0, badSmiles.Length)]);
                SoundManager.Play("smileBad");
            }
        }

       
    }

    /// <summary>
    /// Number of SetSmile calls during GameOver since the last call during play.
    /// </summary>
    int smileGameOverCount;

    /// <summary>
    /// The shown score and the actual score are advanced by separate calls; both ignore points
    /// after game over.
    /// </summary>
    public void SetSinglePoint( int singlePoint )
    {
        if (gameState == GameState.GameOver) { return; }
        CurrentNumberStat += singlePoint;
    }

    public void ApplySinglePoint(int singlePoint)
    {
        if (gameState == GameState.GameOver) { return; }
        actualCurrentNumberStat += singlePoint;
    }

    public bool InZenCombo()
    {
        return inZenCombo;
    }

    void CheckComboBars()
    {
        // Each Meditation thrust outside golden rush adds one bar. Going from 7 bars to 8 starts
        // golden rush.
        if (!inZenCombo)
        {
            ComboBars++;
            zenComboCounterBarControl.SetShootAnim(ComboBars);
            comboRatio = 1;
        }

        if (!inZenCombo && ComboBars == 8)
        {
            comboBarsCoroutine = StartCoroutine(StartComboBars());
        }
    }

    /// <summary>
    /// Golden rush doubles comboRatio and gilds the weapon, then drains one bar per second, so a
    /// rush starting from 8 bars lasts about eight seconds before the effects are undone.
    /// </summary>
    IEnumerator StartComboBars()
    {
        goldenRushControl.SetGoldenRush();
        inZenCombo = true;
        comboRatio = 2;
        SetCurWeaponMaterial(ref goldMaterial);
        curGoldenRushParticlesGo.SetActive(true);
        zenComboCounterBarControl.GoldenRushAnim(true);
        soundController.PlayGoldenRushTheme(true);

        while (ComboBars > 0)
        {
            yield return wait1s;
            ComboBars--;
            SoundManager.Play("counterDecrease");
        }

        soundController.PlayGoldenRushTheme(false);
        zenComboCounterBarControl.GoldenRushAnim(false);
        curGoldenRushParticlesGo.SetActive(false);
        SetCurWeaponMaterial(ref standartMaterial);
        comboRatio = 1;
        inZenCombo = false;
    }

    /// <summary>
    /// Stopping the coroutine skips its own cleanup, so the rush effects are undone here. The
    /// material is restored by CheckWeaponMaterial, which callers run next, and comboRatio is reset
    /// by CheckComboBars or ResetStats.
    /// </summary>
    void StopCombobarsCoroutine()
    {
        if (comboBarsCoroutine != null ) { StopCoroutine(comboBarsCoroutine); }
        
        if (inZenCombo)
        {
            soundController.PlayGoldenRushTheme(false, false);
            curGoldenRushParticlesGo.SetActive(false);
            zenComboCounterBarControl.GoldenRushAnim(false);
            inZenCombo = false;
        }
    }

    /// <summary>
    /// Each call extends the combo and starts a window after which combo drops to 0: one second for
    /// the first two, half a second after that. The ratio is 1 for the first two, 2 at the third
    /// and 3 from the fourth on.
    /// </summary>
    void SetCombo()
    {
        combo++;

        if (combo <= 2)
        {
            comboECoroutine = StartCoroutine(Combo(wait1s));
            comboRatio = 1;
        }
        else if (combo == 3)
        {
            comboECoroutine = StartCoroutine(Combo(wait05s));
            comboRatio = 2;
        }
        else
        {
            comboECoroutine = StartCoroutine(Combo(wait05s));
            comboRatio = 3;
        }
    }

    void CheckComboTime()
    {
        // At combo 2 the combo timer is hidden, and the pending reset to 0 is cancelled.
        if (combo == 2)
        {
            guiManager.SetComboTimer(false);
        }

        if (comboECoroutine != null)
        {
            StopCoroutine(comboECoroutine);
        }
    }

	IEnumerator Combo(WaitForSeconds wait)
	{
	    yield return wait;
	    combo = 0;		
	}

    

    void AddPoints()
    {
        // Points only build up in Meditation; each call adds coinsMultiplier * comboRatio.
        if (generator.mode != GameMode.Meditation) { return; }

        Points += coinsMultiplier * comboRatio;
    }

    public GameMode GetGeneratorMode()
    {
        return generator.mode;
    }

    public GuiState GetGuiState()
    {
        return guiManager.GetCurrentGuiState();
    }

    /// <summary>
    /// SpendMoney takes the amount off, SetMoney adds it. Zero is skipped, so the GUI and shop are
    /// not redrawn for nothing.
    /// </summary>
    public void SpendMoney(int money)
    {
        if (money == 0) { return; }

        Coins -= money;
    }

    public void SetMoney(int money)
    {
        if (money == 0) { return; }

        Coins += money;
    }

    /// <summary>
    /// A hit worth 0 points ends the round. Otherwise Target continues after one second through
    /// ContinueTarget, whose CalcTargetStats wraps Attempt from 8 back to 0. For example, the
    /// eighth scoring hit records all attempts as complete, then the round continues with Attempt
    /// reset.
    /// </summary>
    void KnifeTarget(ref int points)
    {
        StopAntiBugRestart();
        // Turns stay ignored until the next swipe.
        afterRestartKnifeSwiped = false;
        pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center, curWeaponRig.angularVelocity.z, coinsMultiplier * points, PoinsType.Thrust, generator.mode);

        SetSmile();

        Attempt++;
        targetChestCounterControl.SetShootAnim(Attempt); 

        if (actualCurrentNumberStat > playerData.targetMaxCombo)
        {
            recordShootCameraControl.PrepareCamera();
            guiManager.SetRecordText(actualCurrentNumberStat);
            screenShooter.TakeScreenshoot();
        }

        if (Attempt == 8)
        {
            SetSmile(true);
            AnalyticsManager.Instance.SetTargetCompleteAllAttempts();
        }

        if (points == 0)
        {
            GameOver();
        }
        else
        {
            StartCoroutine(ContinueTarget());
        }

        SetIdleTutor();
    }

    void AutoSetPoints()
    {
        setPointsCoroutine = StartCoroutine(AutoSetPointsCoroutine());
    }

    void StopAutoSetPoints()
    {
        if (setPointsCoroutine != null)
        {
            StopCoroutine(setPointsCoroutine);
        }

        guiManager.SetActionCurrentNumber(false);
    }

    /// <summary>
    /// Runs if no new swipe comes within three seconds of a Meditation thrust. At two seconds it
    /// shows the banking action; at three it records a best, pays the score as coins and clears
    /// both counters. For example, a score of 14 pays 14 coins and shows 0.
    /// </summary>
    IEnumerator AutoSetPointsCoroutine()
    {
        yield return wait2s;

        guiManager.SetActionCurrentNumber(true);

        yield return wait1s;

        lastCurrentNumberStat = actualCurrentNumberStat;
        SaveStats();
        SetMoney(lastCurrentNumberStat);
        CurrentNumberStat = 0;
        actualCurrentNumberStat = 0;
    }

    void CalcTargetStats()
    {
        // Wraps the chest counter after the eighth attempt, then keeps the score for the next
        // throw.
        if( Attempt == 8 ) { Attempt = 0; }
        ResetStats(false);
    }

    public void ShootEndlessRecord()
    {
        recordShootCameraControl.PrepareCamera();
        guiManager.SetRecordText(playerData.endlessTotalObjects, false);
        screenShooter.TakeScreenshoot(false);
        guiManager.SetNewRecord();
    }

    /// <summary>
    /// In Endless a share earns a reward at most once per 30 minutes. Every call stamps the current
    /// time, so each call restarts the window. Other modes always return true.
    /// </summary>
    public bool NeedShareReward()
    {
        bool needReward = true;

        if (GetGeneratorMode() == GameMode.Endless)
        {
            if ( (DateTime.UtcNow - playerData.lastEndlessNewRecordShare).TotalMinutes < 30 )
            {
                needReward = false;
            }

            playerData.lastEndlessNewRecordShare = DateTime.UtcNow;
        }

        return needReward;
    }

    #region ClickDetect

    void SetClickDetector( bool value = true )
    {
        clickDetector.SetActive(value);
    }

    public void ClickDetectorPointerDown()
    {
        if (generator.mode == GameMode.Trees)
        {
            droneControl.DroneStart();
        }
    }

    #endregion

    #region Multilanguage

    /// <summary>
    /// An empty saved language picks the device language if it appears in the list below, and
    /// English otherwise. The enum name, such as "ChineseSimplified", is passed on and saved
    /// through SetLanguage.
    /// </summary>
    void CheckLanguage()
    {
        LocalizationManager.Init();

        string lang = playerData.language;

        if (lang == string.Empty)
        {
            SystemLanguage systemLanguage = Application.systemLanguage;

            switch (systemLanguage)
            {
                case SystemLanguage.Belarusian:
                case SystemLanguage.Czech:
                case SystemLanguage.Dutch:
                case SystemLanguage.English:
                case SystemLanguage.French:
                case SystemLanguage.German:
                case SystemLanguage.Greek:
                case SystemLanguage.Hungarian:
                case SystemLanguage.Indonesian:
                case SystemLanguage.Italian:
                case SystemLanguage.Japanese:
                case SystemLanguage.Korean:
                case SystemLanguage.Latvian:
                case SystemLanguage.Lithuanian:
                case SystemLanguage.Polish:
                case SystemLanguage.Portuguese:
                case SystemLanguage.Russian:
                case SystemLanguage.Slovak:
                case SystemLanguage.Spanish:
                case SystemLanguage.Turkish:
                case SystemLanguage.Vietnamese:
                case SystemLanguage.Ukrainian:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    SetLanguage(systemLanguage.ToString());
                    break;
                default:
                    SetLanguage(SystemLanguage.English.ToString());
                    break;
            }
        }
        else
        {
            SetLanguage(lang);
        }
    }

    public void SetLanguage(string language)
    {
        LocalizationManager.Instance.SetLanguage(language);
        playerData.language = language;
    }

    #endregion

    public bool IsInternetAvaliable()
    {
        bool available = true;

        // Only NotReachable counts as offline; any carrier or local network connection counts as
        // available.
        if( Application.internetReachability == NetworkReachability.NotReachable )
        {
            available = false;
        }

        return available;
    }

    void IsNeedNewVersionPopUp()
    {
        // Shows the popup at the next Menu once no modal window is open and the new-modes tutorial
        // is done, then clears the flag.
        if (needNewVersion && guiManager.GetCurrentGuiState() == GuiState.Menu && !guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor)
        {
            guiManager.SetNewVersionPopUp();
            needNewVersion = false;
        }
    }

    public void NeedNewVersion()
    {
        // Shows the popup at once if the menu is idle; otherwise the request is deferred to the
        // next Menu call.
        if (guiManager.GetCurrentGuiState() == GuiState.Menu && !guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor)
        {
            guiManager.SetNewVersionPopUp();
        }
        else
        {
            needNewVersion = true;
        }
    }

    void IsNeedCloudRestorePopUp()
    {
        // Same deferral as the new-version popup; NextTutor can also consume the flag during play.
        if (NeedCloudRestore && guiManager.GetCurrentGuiState() == GuiState.Menu && !guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor)
        {
            guiManager.CloudSaveRestorePopUp();
            NeedCloudRestore = false;
        }
    }

    public void NeedCloudRestorePopUp()
    {
        if (guiManager.GetCurrentGuiState() == GuiState.Menu && !guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor)
        {
            guiManager.CloudSaveRestorePopUp();
        }
        else
        {
            NeedCloudRestore = true;
        }
    }

    void CheckWeaponMaterial()
    {
        SetCurWeaponMaterial(ref standartMaterial);
    }

    void SetCurWeaponMaterial( ref Material material)
    {
        foreach( Renderer ren in curWeaponSwapedRenderers )
        {
            ren.material = material;
        }
    }

    #region Weapon

    /// <summary>
    /// Raised by ChangeWeapon outside the menu. It stops every coroutine, records any best before
    /// resetting, then regenerates the level.
    /// </summary>
    void SetWeapon()
    {
        StopAllCoroutines();
        StopCombobarsCoroutine();
        CheckWeaponMaterial();
        SaveStats();
        ResetStats();
        generator.GenerateStart();

        if (generator.mode == GameMode.Target)
        {
            guiManager.PrepareTargetAttemt();
        }
    }


    /// <summary>
    /// Assumes the sixth child of each weapon holds its golden-rush particles. A ratio outside the
    /// three cases leaves the previous multiplier, which is 0 before any weapon has been chosen.
    /// </summary>
    void ChangeWeapon(int index, CoinsRatio ratio)
    {
        switch (ratio)
        {
            case CoinsRatio.x1:
                coinsMultiplier = 1;
                break;
            case CoinsRatio.x2:
                coinsMultiplier = 2;
                break;
            case CoinsRatio.x3:
                coinsMultiplier = 3;
                break;
        }

        StopAllCoroutines();

        if (curWeapon != null) { curWeapon.gameObject.SetActive(false); }

        curWeapon = weapons[index - 1];
        curWeaponRig = curWeapon.GetComponent<Rigidbody>();
        curWeaponRender = curWeapon.GetComponent<Renderer>();
        curWeaponKnifecontrol = curWeapon.GetComponent<KnifeControl>();
        curGoldenRushParticlesGo = curWeapon.GetChild(5).gameObject;
        curWeaponIndex = index;
        curWeaponSwapedRenderers.Clear();
        curWeaponSwapedRenderers.Add(curWeaponRender);

        // In the menu the new weapon stays hidden until PrepareWeapon activates it.
        if (gameState != GameState.Menu)
        {
            curWeapon.gameObject.SetActive(true);
            EventManager.SetWeapon();
        }
    }

    void PrepareWeapon(Transform tr)
    {
        curWeapon.gameObject.SetActive(true);

        // Trees spawns the knife rotated by -90; every other mode uses 0.
        int rot = generator.mode == GameMode.Trees ? -90 : 0;

        curWeaponKnifecontrol.SpawnAtPlatform(tr, rot);

        StopCombobarsCoroutine();
        CheckWeaponMaterial();        
    }

    public Transform[] GetAllWeapons()
    {
        return weapons;
    }

    public float GetKnifePositionX()
    {
        return curWeapon.position.x;
    }

    public float GetKnifePositionY()
    {
        return curWeapon.position.y;
    }

    public float GetKnifeVelocityY()
    {
        return curWeaponRig.velocity.y;
    }

    public int GetKnifeCoinsMultiplier()
    {
        return coinsMultiplier;
    }

    public KnifeControl GetCurrentKnifeControl()
    {
        return curWeaponKnifecontrol;
    }

    #endregion

    /// <summary>
    /// Works like Restart but keeps the score and revive count, so the round resumes from the
    /// restored pose.
    /// </summary>
    void Revive()
    {
        StopAntiBugRestart();

        StopAllCoroutines();

        if (gameState == GameState.Menu) { return; }

        guiManager.ChangeState(GuiState.GamePlay);

        gameState = GameState.GamePlay;

        guiManager.SetCurrentText(string.Empty);
        guiManager.ResetSmile();

        SetIdleTutor();
    }

    void ReviveToReward()
    {
        guiManager.SetPopUpRevive(true);
    }

    public void ButtonReviveYes()
    {
        SoundManager.Play("guiTap");
        // ReviveReward runs only from the video callback, so declining or failing the video gives
        // no revive.
        ShowRewardedVideo(() => ReviveReward(), "ReviveVideo");
    }

    void ReviveReward()
    {
        guiManager.SetPopUpRevive(false);

        // Puts back the pose saved at the last Trees thrust, then raises KnifeRevive, which Revive
        // handles.
        curWeapon.position = lastKnifePos;
        curWeapon.rotation = lastKnifeRot;
        EventManager.KnifeRevive();
        reviveCount++;
    }

    public void ButtonReviveNo()
    {
        SoundManager.Play("guiTap");
        guiManager.SetPopUpRevive(false);

        EventManager.Restart();
    }

    /// <summary>
    /// Shows at most one step per call, in priority order: collect combo, buy new knife (only when
    /// buyNewKnife is true), three shop steps on the Weapons screen, new modes, then next tap. Each
    /// shown step clears its flag, so the chain advances one step per call. Once nextTapTutor is
    /// cleared, the whole chain stops.
    /// </summary>
    public void NextTutor(bool buyNewKnife = false)
    {
        if (!playerData.nextTapTutor) { return; }

        GameMode mode = generator.mode;

        //New knife
        if (mode == GameMode.Meditation && playerData.collectComboTutor && GetGuiState() == GuiState.GamePlay)
        {
            guiManager.SetTutor("full2", true);
            playerData.collectComboTutor = false;

            FirebaseAnalyticsControl.Instance.TutorialEvent(1);
        }
        else if ( mode == GameMode.Meditation && playerData.buyNewKnifeTutor && GetGuiState() == GuiState.GamePlay && buyNewKnife )
        {
            guiManager.SetTutor("full3", true);
            guiManager.SetTutorButtons(1);
            playerData.buyNewKnifeTutor = false;

            FirebaseAnalyticsControl.Instance.TutorialEvent(2);
        }

        //Shop tutor
        else if ( playerData.shopFirstTutor && !playerData.buyNewKnifeTutor && GetGuiState() == GuiState.Weapons )
        {
            guiManager.SetTutor("full4", true);
            playerData.shopFirstTutor = false;

            FirebaseAnalyticsControl.Instance.TutorialEvent(3);
        }
        else if ( playerData.shopSecondTutor && !playerData.shopFirstTutor && GetGuiState() == GuiState.Weapons )
        {
            guiManager.SetTutor("full5", true);
            playerData.shopSecondTutor = false;

            FirebaseAnalyticsControl.Instance.TutorialEvent(4);
        }
        else if (playerData.shopThirdTutor && !playerData.shopSecondTutor && GetGuiState() == GuiState.Weapons)
        {
            guiManager.SetTutor("full5.5", true);
            playerData.shopThirdTutor = false;

            FirebaseAnalyticsControl.Instance.TutorialEvent(5);
        }

        //New modes
        else if (playerData.newModsTutor && GetGuiState() == GuiState.GamePlay && !playerData.shopThirdTutor)
        {
            guiManager.SetTutor("full6", true);
            guiManager.SetTutorButtons(2);
            playerData.newModsTutor = false;
            playerData.swipeTutor = false;

            if( DEMONSTRATION )
            {
                SetMoney(1000000);
                shopManager.GetUSDCostWeapons();
                shopManager.GetDailyPrizePack();
                StarterPackPurchased();
                NoAdsPurchased();
            }

            FirebaseAnalyticsControl.Instance.TutorialEvent(6);
        }

        else if (playerData.nextTapTutor && !playerData.newModsTutor && GetGuiState() == GuiState.GamePlay)
        {
            // A pending cloud restore preempts the tutorial buttons in this step.
            if(NeedCloudRestore)
            {
                DisableTutor();
                guiManager.CloudSaveRestorePopUp();
                NeedCloudRestore = false;
            }

            if (guiManager.IsAnyModalWindowOpened() || guiManager.IsNewRecordActive()) { return; }

            guiManager.SetTutorButtons(3);

            FirebaseAnalyticsControl.Instance.TutorialEvent(7);

            // Only Endless counts these calls; the third one shows the next-tap tutorial and ends
            // the chain.
            if (mode != GameMode.Endless) { return; }

            countToNextTapTutor++;

            if (countToNextTapTutor == 3)
            {
                guiManager.SetTutor("nextTap", true);
                playerData.nextTapTutor = false;
            }
        }

    }

    void DisableModsTapTutor()
    {
        if (playerData.buyNewKnifeTutor)
        {
            playerData.buyNewKnifeTutor = false;
        }
    }

    public void SkipTutor()
    {
    }

    public void DisableNextTapTutor()
    {
        DisableTutor();
        playerData.nextTapTutor = false;
    }

    void FullTutor()
    {
        if (!playerData.fullTutor) { return; }

        guiManager.SetFullTutor();

        playerData.fullTutor = false;
    }

    void Tutor()
    {
        // When all four mode flags are clear, nothing is shown. Otherwise it shows the first-swipe
        // tutorial, the locked screen during new modes, or the current mode's tutorial, falling
        // back to "default" when that mode's flag is already clear.
        if (!playerData.endlessTutor && !playerData.mediationTutor && !playerData.treesTutor && !playerData.targetTutor)
        {
            guiManager.SetTutor(string.Empty, false);
        }
        else if( playerData.swipeTutor && playerData.shopThirdTutor)
        {
            
            guiManager.SetTutor("full1", true);
        }
        else if (playerData.newModsTutor && !playerData.shopThirdTutor )
        {
            
            guiManager.SetTutor("lockMediation", true);
        }
        else
        {
            
            GameMode mode = generator.mode;

            string modsTutor = "default";

            switch (mode)
            {
                case GameMode.Endless:
                    if (playerData.endlessTutor) { modsTutor = "endless"; }                  
                    break;
                case GameMode.Meditation:
                    if (playerData.mediationTutor) { modsTutor = "mediation"; }
                    break;
                case GameMode.Trees:
                    if (playerData.treesTutor) { modsTutor = "trees"; }
                    break;
                case GameMode.Target:
                    if (playerData.targetTutor) { modsTutor = "target"; }
                    break;
            }

            guiManager.SetTutor(modsTutor, true);
        }

    }

    void NextModeTutor()
    {

        // Counts game overs that happen in quiet gameplay. The hint shows at the 5th, 10th and
        // 15th, and the 16th turns it off for good.
        if (!playerData.gotoNextModsTutor) { return; }

        if (playerData.newModsTutor || guiManager.GetCurrentGuiState() != GuiState.GamePlay || guiManager.IsAnyModalWindowOpened() || guiManager.IsNewRecordActive()) { return; }

        countToGoNextModeTutor++;

        if (countToGoNextModeTutor == 5 || countToGoNextModeTutor == 10 || countToGoNextModeTutor == 15)
        {
            guiManager.SetTutor("gotoNextMode", true);
        }
        else if (countToGoNextModeTutor > 15)
        {
            playerData.gotoNextModsTutor = false;
        }

    }

    void SetIdleTutor()
    {
        if (playerData.newModsTutor) { return; }
        // The idle timer restarts from zero; returns early while the new-modes tutorial is
        // pending.
        StopIdleTutor();
        idleTutorCoroutine = StartCoroutine(IdleTutor());
    }

    void StopIdleTutor()
    {
        if (idleTutorCoroutine != null)
        {
            StopCoroutine(idleTutorCoroutine);
        }
    }

    WaitForSeconds waitIdleTutor;

    IEnumerator IdleTutor()
    {
        yield return waitIdleTutor;

        // If the player is outside quiet gameplay, it reschedules itself and does nothing else.
        if (guiManager.GetCurrentGuiState() != GuiState.GamePlay || guiManager.IsAnyModalWindowOpened() || guiManager.IsNewRecordActive())
        {
            SetIdleTutor();
            yield break;
        }

        GameMode mode = generator.mode;

        switch (mode)
        {
            case GameMode.Endless:
                // The first idle period in a mode turns its tutorial flag back on; if the flag is
                // already on, it returns without showing anything.
                if (playerData.endlessTutor) { yield break; }
                playerData.endlessTutor = true;
                break;
            case GameMode.Meditation:
                if (playerData.mediationTutor) { yield break; }
                playerData.mediationTutor = true;
                break;
            case GameMode.Trees:
                if (playerData.treesTutor) { yield break; }
                playerData.treesTutor = true;
                break;
            case GameMode.Target:
                if (playerData.targetTutor) { yield break; }
                playerData.targetTutor = true;
                break;
        }

        // Removed first, so each idle leaves one copy of the handler.
        EventManager.onKnifeSwiped -= DisableTutor;
        EventManager.onKnifeSwiped += DisableTutor;

        Tutor();
    }

    void DisableTutor(ref float value)
    {
        DisableTutor();
    }

    void DisableTutor()
    {
        // While the new-modes tutorial is pending, the locked screen stays shown instead.
        if (playerData.newModsTutor)
        {
            guiManager.SetTutor("lockDefault", true);
            return;
        }

        guiManager.SetTutor(string.Empty, false);

        StopIdleTutor();

        GameMode mode = generator.mode;

        switch (mode)
        {
            case GameMode.Endless:
                playerData.endlessTutor = false;
                break;
            case GameMode.Meditation:
                playerData.mediationTutor = false;
                
                break;
            case GameMode.Trees:
                playerData.treesTutor = false;
                break;
            case GameMode.Target:
                playerData.targetTutor = false;
                break;
        }

        // Once all four mode flags are off, the swipe hook that IdleTutor added is removed.
        if (!playerData.endlessTutor && !playerData.mediationTutor && !playerData.treesTutor && !playerData.targetTutor)
        {
            EventManager.onKnifeSwiped -= DisableTutor;
        }
    }

    void StartAntiBugRestart()
    {
        // Starting again replaces any fallback that is still pending.
        StopAntiBugRestart();
        antiBugCoroutine = StartCoroutine(AntiBug());
    }

    void StopAntiBugRestart()
    {
        if (antiBugCoroutine != null) 
        {
            StopCoroutine(antiBugCoroutine); 
        }
    }

    /// <summary>
    /// Five seconds after a swipe with no thrust or target hit, raises game over. KnifeThrusted,
    /// KnifeTarget, GameOver, Restart and Menu cancel it first.
    /// </summary>
    IEnumerator AntiBug()
    {
        yield return wait5s;

        Collider col = new Collider();
        EventManager.GameOver(ref col);
    }

    int adsCD;

    public void ShowAds()
    {
        if (playerData.noAds) { return; }

        // The cooldown only counts down while it is nonzero. When it reaches 0, it resets to 4
        // after more than 15 visits and to 8 otherwise, and a coins video is offered only after
        // more than 2 visits.
        if (adsCD != 0)
        {
            adsCD--;

            return;
        }

        

        adsCD = playerData.gameVisit > 15 ? 4 : 8;

        DisableTutor();

        if (playerData.gameVisit > 2)
        {
            ShowRewardedVideo(() => goldenShopControl.GetCoinsReward(), "AutoCoinsVideo");
        }
    }

    

    /// <summary>
    /// Calls alternate: the first caches a banner, the second shows it, and the cycle repeats.
    /// </summary>
    void ShowBanner()
    {
        if (!bannerIsReady)
        {
            adsManager.CacheBanner();
            bannerIsReady = true;
        }
        else
        {
            adsManager.ShowBanner();
            bannerIsReady = false;
        }
    }

    public void RewardedVideoLoaded()
    {
        if (!IsRewardedVideoLoaded()) { return; }

        goldenShopControl.SetButtonGetCoinsInteractable(true);
        gachaControl.SetSkipButtonYes();

        if (guiManager.GetCurrentGuiState() == GuiState.Weapons)
        {
            shopManager.SetWatchAdsButtonActive();
        }
    }

    /// <summary>
    /// Saved immediately, so the purchase survives even without a later save.
    /// </summary>
    public void NoAdsPurchased()
    {
        playerData.noAds = true;
        adsManager.OffBanner();
        guiManager.InitAdsButtons();

        SavePlayerData();
    }

    public void StarterPackPurchased()
    {
        playerData.starterPack = true;

        SetMoney(5000);

        shopManager.GetVideoCostWeapons();
        shopManager.InitShop(false);
    }

    /// <summary>
    /// purchasedCoins keeps the running total of bought coins and is saved locally and to the
    /// cloud.
    /// </summary>
    public void SetPurchasedCoins(int coins)
    {
        if (coins == 0)
        {
            return;
        }

        playerData.purchasedCoins += coins;
        SetMoney(coins);

        SavePlayerData();

        SaveInCloud();
    }

    /// <summary>
    /// Grants only the positive difference between an external total and the local one. With 500
    /// external and 300 local, 200 coins are granted. With 200 external, the difference is clamped
    /// to 0 and SetPurchasedCoins returns.
    /// </summary>
    public void CheckCoinsPurchased(int coins)
    {
        if (coins != playerData.purchasedCoins)
        {
            int diff = coins - playerData.purchasedCoins;
            diff = (int)Mathf.Clamp(diff, 0, float.MaxValue);

            SetPurchasedCoins(diff);
        }
    }

    public bool CheckVideoLimit()
    {
        bool result = false;

        // After nextRewardVideoWatchingMinutes have passed since the last video, every check
        // refills the quota with a random value from 5 to 9; the upper bound of the int
        // Random.Range is exclusive.
        if ( (DateTime.UtcNow - playerDataU2.lastRewardVideoWatching).TotalMinutes >= playerDataU2.nextRewardVideoWatchingMinutes)
        {
            playerDataU2.rewardVideoWatchingCount = UnityEngine.Random.Range(5, 10);
        }

        if (playerDataU2.rewardVideoWatchingCount > 0) { result = true; }

        return result;
    }

    public bool IsStarterPackPurchase()
    {
        return playerData.starterPack;
    }

    public bool IsNoAdsPurchased()
    {
        return playerData.noAds;
    }

    /// <summary>
    /// LockPause makes OnApplicationPause skip the pause screen once. Each call uses one video from
    /// the quota; when the quota reaches 0, the next refill waits a random 5 to 69 minutes.
    /// </summary>
    public void ShowRewardedVideo(Action callback, string placement)
    {
        LockPause = true;

        adsManager.ShowRewardVideo(callback, placement);

        playerDataU2.lastRewardVideoWatching = DateTime.UtcNow;
        playerDataU2.rewardVideoWatchingCount--;

        if(playerDataU2.rewardVideoWatchingCount == 0)
        {
            playerDataU2.nextRewardVideoWatchingMinutes = UnityEngine.Random.Range(5, 70);
        }


    }

    public bool IsRewardedVideoLoaded()
    {
        return adsManager.IsRewardedVideoLoaded();
    }

    public void GeneratorEndlessTVInit()
    {
        // The Endless video option is offered only without No Ads, with a loaded video and with
        // quota left.
        generator.EndlessTVInit(!IsNoAdsPurchased() && IsRewardedVideoLoaded() && CheckVideoLimit());
    }

    public void PushLeadersBoards()
    {
        // Zero scores are not reported.
        if (playerData.treesMaxHeight != 0f)
        {
            SocialHelper.Instance.ReportScore((int)playerData.treesMaxHeight, GameMode.Trees);
        }
        if (playerData.endlessTotalObjects != 0)
        {
            SocialHelper.Instance.ReportScore(playerData.endlessTotalObjects, GameMode.Endless);
        }
        if (playerData.meditationMaxThrust != 0)
        {
            SocialHelper.Instance.ReportScore(playerData.meditationMaxThrust, GameMode.Meditation);
        }
        if (playerData.targetMaxCombo != 0)
        {
            SocialHelper.Instance.ReportScore(playerData.targetMaxCombo, GameMode.Target);
        }
    }

    #region Save&Load

    public void LoadPlayerData()
    {
        dataManagerJson = new DataManager(SerializerType.Json);
        dataManagerBin = new DataManager(SerializerType.Binary);
        playerDataPath = Application.persistentDataPath + "/" + "playerData";

        // "save1" is tried as JSON and then as binary, so a binary-format file still loads; if
        // both fail, defaults are used. The other records are JSON only.
        bool loaded = dataManagerJson.TryLoad(playerDataPath, "save1", out playerData);

        if (!loaded)
        {
            loaded = dataManagerBin.TryLoad(playerDataPath, "save1", out playerData);
            
            if (!loaded)
            {
                ResetPlayerData();
            }
        }

        loaded = dataManagerJson.TryLoad<PlayerDataU1>(playerDataPath, "save2", out playerDataU1);

        if (!loaded)
        {
            ResetPlayerDataU1();
        }

        loaded = dataManagerJson.TryLoad<PlayerDataU2>(playerDataPath, "save3", out playerDataU2);

        if (!loaded)
        {
            ResetPlayerDataU2();
        }

        loaded = dataManagerJson.TryLoad<PlayerDataU3>(playerDataPath, "save4", out playerDataU3);

        if (!loaded)
        {
            ResetPlayerDataU3();
        }

        loaded = dataManagerJson.TryLoad<PlayerDataU4>(playerDataPath, "save5", out playerDataU4);

        if (!loaded)
        {
            ResetPlayerDataU4();
        }

        // Runs last because it needs a non-null playerData.
        generator.LoadEndlessParams(playerData);
    }

    public void LoadShopData()
    {
        shopManager.LoadShopData();
    }

    public void LoadAchievementsData()
    {
        achivmentsManager.LoadAchivmentsData();
    }

    public void SavePlayerData()
    {
        // Copies the Endless generator state into playerData before writing. Every record is
        // written as JSON, so a "save1" read as binary is rewritten as JSON.
        generator.SaveEndlessParams(playerData);
        dataManagerJson.Save(playerDataPath, "save1", playerData);
        dataManagerJson.Save<PlayerDataU1>(playerDataPath, "save2", playerDataU1);
        dataManagerJson.Save<PlayerDataU2>(playerDataPath, "save3", playerDataU2);
        dataManagerJson.Save<PlayerDataU3>(playerDataPath, "save4", playerDataU3);
        dataManagerJson.Save<PlayerDataU4>(playerDataPath, "save5", playerDataU4);

        PlayerPrefs.Save();
    }

    public void SaveInCloud()
    {
        firebaseStorageControl.SaveInCloud();
    }

    public void ResetAllPlayerData()
    {
        ResetPlayerData();
        ResetPlayerDataU1();
        ResetPlayerDataU2();
        ResetPlayerDataU3();
        ResetPlayerDataU4();
    }

    public void ResetGeneratorData()
    {
        generator.ResetData();
    }

    void ResetPlayerDataU1()
    {
        playerDataU1 = new PlayerDataU1();
    }

    void ResetPlayerDataU2()
    {
        playerDataU2 = new PlayerDataU2();
    }

    void ResetPlayerDataU3()
    {
        playerDataU3 = new PlayerDataU3();
    }

    void ResetPlayerDataU4()
    {
        playerDataU4 = new PlayerDataU4();
    }

    /// <summary>
    /// Builds the default record: 100 coins, the first weapon selected and every tutorial pending.
    /// It resets the generator data as well.
    /// </summary>
    void ResetPlayerData()
    {
        playerData = new PlayerData();

        // Old fixed timestamps make elapsed-time checks, such as NeedShareReward's 30-minute
        // window, pass on first use.
        playerData.lastGachaSpinDate = new DateTime(2000, 1, 1);
        playerData.lastBeesFalling = new DateTime(2000, 1, 1);
        playerData.lastShopGetCoins = new DateTime(2000, 1, 1);
        playerData.lastNewSale = new DateTime(2000, 1, 1);
        playerData.lastEndlessNewRecordShare = new DateTime(2000, 1, 1);

        playerData.gachaOpenCount = 0;
        playerData.gachaWeaponsCount = 0;

        playerData.coins = 100;
        playerData.purchasedCoins = 0;

        playerData.treesMaxHeight = 0f;
        playerData.treesFlagHeight = 0f;

        playerData.endlessTotalObjects = 0;
        playerData.meditationMaxThrust = 0;

        playerData.targetMaxCombo = 0;

        playerData.basicWeapons = new List<int>();
        playerData.allWeapons = new List<int>();

        playerData.throws = 0;
        playerData.meditationThrows = 0;
        playerData.treesThrows = 0;
        playerData.endleesThrows = 0;
        playerData.targetThrows = 0;
        playerData.rowThrows = 0;

        playerData.gameVisit = 0;

        playerData.weaponStates = new List<ItemState>();
        // Each per-weapon list starts with one entry for the first weapon: selected, not new and
        // not on sale.
        playerData.weaponStates.Add(ItemState.Selected);

        playerData.weaponsNovelty = new List<bool>();
        playerData.weaponsNovelty.Add(false);

        playerData.weaponsSale = new List<bool>();
        playerData.weaponsSale.Add(false);

        playerData.weaponsAdsPrice = new List<float>();

        playerData.achivmentStates = new List<AchivmentState>();

        playerData.noAds = false;
        playerData.starterPack = false;
        playerData.weaponsPack1 = false;
        playerData.weaponsPack2 = false;
        playerData.weaponsPack3 = false;
        playerData.weaponsPack4 = false;
        playerData.weaponsPack5 = false;
        playerData.weaponsPack6 = false;

        playerData.mediationTutor = true;
        playerData.endlessTutor = true;
        playerData.treesTutor = true;
        playerData.targetTutor = true;
        playerData.buyNewKnifeTutor = true;
        playerData.collectComboTutor = true;
        playerData.nextTapTutor = true;
        playerData.fullTutor = true;
        playerData.shopFirstTutor = true;
        playerData.shopSecondTutor = true;
        playerData.shopThirdTutor = true;
        playerData.newModsTutor = true;
        playerData.gotoNextModsTutor = true;
        playerData.swipeTutor = true;

        playerData.firstSwipeKnife = true;

        playerData.lastEndlessThrustedPlatformName = string.Empty;
        
        playerData.activePoolEndlessPos = new List<SerializableVector3>();
        playerData.activePoolEndlessName = new List<string>();
        playerData.endlessGoldenBagPlatformsName = new List<string>();

        // An empty language makes CheckLanguage pick the device language on the next start.
        playerData.language = string.Empty;

        ResetGeneratorData();
    }

    void AutoSave()
    {
        // Saves at most once per ten seconds of Time.time.
        if (Time.time - autoSaveTime > 10)
        {
            autoSaveTime = Time.time;
            SavePlayerData();
        }
    }

    #endregion

    void OnApplicationQuit()
    {
    }

    void OnApplicationPause(bool pause)
    {
        if ( pause )
        {
            // The pause screen opens only during quiet gameplay after the first swipe tutorial.
            // LockPause is cleared on every pause, so each set suppresses only one pause screen.
            if ( !LockPause && !playerData.swipeTutor && guiManager.GetCurrentGuiState() == GuiState.GamePlay && !guiManager.IsAnyModalWindowOpened())
            {
                DisableTutor();
                guiManager.SetPause();
            }

            LockPause = false;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus saves and reports scores; regaining it checks the daily prize.
        if (!focus)
        {
            SavePlayerData();
            PushLeadersBoards();
        }
        else
        {
            guiManager.ShowDailyPrize();
        }
    }

    void OnGameOver(ref Collider col)
    {
        // Adapts the event's signature to GameOver; the collider is not used.
        GameOver();
    }

}
