/*
 * Builds and recycles the level layout for four game modes: Endless, Meditation, Trees and Target.
 * It does this by taking child transforms of inspector-assigned roots from free lists, moving them
 * into place and toggling them on and off. Static EventManager events drive it: mode-switch, menu
 * and restart events rebuild or tear down the scene, and each knife thrust asks the current mode
 * for more layout. Endless and Trees grow procedurally, spawning ahead of the knife and returning
 * items that fall behind it, while Meditation and Target show one random layout. Endless progress
 * lives in activePoolEndless and a few counters that survive mode switches and round-trip through
 * PlayerData.
 */
using Assets.Scripts.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class Generator : MonoBehaviour
{
    /// <summary>
    /// Set to Meditation in Start and stepped by SwitchMode; every per-mode switch in this class
    /// branches on it, and GenerateStart has to run after a change for the scene to match.
    /// </summary>
    [HideInInspector]
    public GameMode mode;

    /// <summary>
    /// The four managers are looked up once in Start, and generation, sound, particles and GUI
    /// calls all go through them afterwards.
    /// </summary>
    private GuiManager guiManager;
    private GameManager gameManager;
    private SoundController soundController;
    private ParticlesManager particlesManager;

    #region HeaderEndless
    /// <summary>
    /// A transform whose parent is this root counts as a platform when thrust ranges are counted,
    /// and it goes back to endlessPool when recycled.
    /// </summary>
    [Header("Endless mode")]
    [Space(10)]
    [SerializeField]
    private Transform endless;
    [SerializeField]
    private Transform endlessStuff;
    [SerializeField]
    private Transform endlessObstacles;
    [SerializeField]
    private Transform endlessCoins;
    [SerializeField]
    private Transform endlessBg;
    /// <summary>
    /// Searched by name after endless when the last thrusted platform is restored, and shown and
    /// hidden together with the other endless roots.
    /// </summary>
    [SerializeField]
    private Transform endlessNotRandom;
    [SerializeField]
    private Transform endlessLight;
    [SerializeField]
    private Transform endlessGoldenBag;
    /// <summary>
    /// Placed instead of a random platform on every endlessTVRepeat-th generation; EndlessTVInit
    /// toggles its first child.
    /// </summary>
    [SerializeField]
    private Transform endlessTv;
    [Space(10)]
    [SerializeField]
    private float endlessStuffOffset;
    [SerializeField]
    private float endlessObstacleZone;
    [SerializeField]
    private float endlessObstacleRatio;
    [SerializeField]
    private float endlessCoinsRatio;
    /// <summary>
    /// Items whose x is more than this far behind the knife are taken out of activePoolEndless.
    /// </summary>
    [SerializeField]
    private int endlessModeResetDistance;
    /// <summary>
    /// Generation keeps going until activePoolEndless holds at least this many items.
    /// </summary>
    [SerializeField]
    private int endlessModeMinActivePool;
    /// <summary>
    /// Every Nth generation queues its platform for the golden bag, and the same N is subtracted
    /// from the thrust counter on respawn.
    /// </summary>
    [SerializeField]
    private int endlessGoldenBagRepeat;
    /// <summary>
    /// With 10, the TV replaces the random platform at generations 10, 20, 30 and so on; generation
    /// 0 never gets it.
    /// </summary>
    [SerializeField]
    private int endlessTVRepeat;
    [Space(10)]
    [SerializeField]
    private Color endlessColor;
    #endregion HeaderEndless

    #region HeaderMeditation
    [Space(10)]
    [Header("Meditation mode")]
    [SerializeField]
    private Transform meditation;
    [SerializeField]
    private Transform meditationBg;
    [SerializeField]
    private Transform meditationLight;
    [Space(10)]
    [SerializeField]
    private Color meditationColor;
    #endregion HeaderMeditation

    #region HeaderTrees
    [Space(10)]
    [Header("Trees mode")]
    [SerializeField]
    private Transform trees;
    [SerializeField]
    private Transform treesBg;
    [SerializeField]
    private Transform treesLight;
    [SerializeField]
    private Transform treesTrunkLeft;
    [SerializeField]
    private Transform treesTrunkRight;
    [SerializeField]
    private Transform treesFlag;
    [SerializeField]
    private Transform treesPoolStart;
    [Space(10)]
    [SerializeField]
    private int treesModeGroupHeight;
    [SerializeField]
    private int treesModeResetDistance;
    [SerializeField]
    private int treesModeSpawnDistance;
    [SerializeField]
    private int treesModeMinActivePool;
    /// <summary>
    /// Margin kept free of trunks at the bottom and top of each group.
    /// </summary>
    [SerializeField]
    private int treesModeTrunksOffset;
    [Space(10)]
    [SerializeField]
    private Color treesColor;
    [Space(10)]
    [SerializeField]
    private Color treesColor2;
    [Space(10)]
    [SerializeField]
    private Color treesColor3;
    [Space(10)]
    [SerializeField]
    private Color treesColor4;
    #endregion HeaderTrees

    #region HeaderTarget
    [Space(10)]
    [Header("Target mode")]
    [SerializeField]
    private Transform target;
    [SerializeField]
    private Transform targetLight;
    [Space(10)]
    [SerializeField]
    private Color targetColor;
    #endregion HeaderTarget

    #region HeaderMenu
    [Header("Menu")]
    [SerializeField]
    [Space(10)]
    private Transform menu;
    #endregion HeaderMenu

    /// <summary>
    /// Start point for thrust-range counting and golden bag pruning, and saved by name so a run can
    /// resume.
    /// </summary>
    private Transform lastEndlessThrustedPlatform;

    /// <summary>
    /// Free lists of inactive children of the matching roots; spawning moves an item into
    /// activePoolEndless, and CheckEndlessPool moves it back by its parent.
    /// </summary>
    private List<Transform> endlessPool = new List<Transform>();
    private List<Transform> endlessStuffPool = new List<Transform>();
    private List<Transform> endlessObstaclesPool = new List<Transform>();
    private List<Transform> endlessCoinsPool = new List<Transform>();
    /// <summary>
    /// Platforms queued for the golden bag in generation order; the bag is shown on the head of the
    /// queue.
    /// </summary>
    private List<Transform> endlessGoldenBagPlatforms = new List<Transform>();

    private List<Transform> meditationPool = new List<Transform>();

    private List<Transform> treesPool = new List<Transform>();
    private List<Transform> treesTrunkLeftPool = new List<Transform>();
    private List<Transform> treesTrunkRightPool = new List<Transform>();

    private List<Transform> targetPool = new List<Transform>();


    /// <summary>
    /// Shared by Meditation, Trees and Target; ResetGenerator and RestartForTreesMode empty it.
    /// </summary>
    private List<Transform> activePool = new List<Transform>();
    /// <summary>
    /// Kept in spawn order, which SetEndlessThrustedPlatfom relies on when counting. It is not
    /// cleared by ResetGenerator, so an endless run carries on after a mode switch, and
    /// SaveEndlessParams writes it out.
    /// </summary>
    private List<Transform> activePoolEndless = new List<Transform>();

    /// <summary>
    /// X used for the first endless platform while prevPosEndless is null; ResetGenerator sets it
    /// to -10.
    /// </summary>
    private float x;

    /// <summary>
    /// Right edge x of the last endless platform, pushed further by Middle stuff; null means
    /// nothing has been placed yet.
    /// </summary>
    private float? prevPosEndless = null;
    /// <summary>
    /// Top y of the last tree group; null before the first group.
    /// </summary>
    private float? prevPosTrees = null;

    /// <summary>
    /// genCountEndless counts endless generations and drives the TV and golden bag cadence.
    /// genCountTrees is raised by CheckTreesPool, and 0 marks the first tree group.
    /// </summary>
    private int genCountEndless;
    private int genCountTrees;

    /// <summary>
    /// Number of platforms passed on the latest direction-changing thrust, read through
    /// GetThrustRange.
    /// </summary>
    private int endlessNextThrustRange;
    /// <summary>
    /// Running total of platforms passed, read by GetDistanceToGoldenBug and lowered by
    /// SpawnGoldenBag on respawn.
    /// </summary>
    private int endlessThrustCountFromGoldenBag = 0;

    /// <summary>
    /// Set by ResetGenerator; it tells the next GenerateEndless to resend FirstGeneration for the
    /// last thrusted platform.
    /// </summary>
    private bool respawnEndless;
    /// <summary>
    /// True while the bag sits on a queued platform; it blocks SetGoldenBagPlatform from spawning
    /// another.
    /// </summary>
    private bool spawnedGoldenBag;
    /// <summary>
    /// Last value applied by EndlessTVInit, so repeated calls with the same value do nothing.
    /// </summary>
    private bool endlessTvMessage;

    private void Awake()
    {
        // Lightmaps are installed in Awake, before Start and before any generation.
        LoadLightMapsData();
        // The handlers are removed again in OnDestroy, so the static events keep no reference to a
        // destroyed generator.
        EventManager.onSwitchMode += SwitchMode;
        EventManager.onKnifeThrusted += Continue;
        EventManager.onMenu += MenuOn;
        EventManager.onRestart += Restart;
        EventManager.onNewThrust += SetEndlessThrustedPlatfom;
    }

    private void OnDestroy()
    {
        EventManager.onSwitchMode -= SwitchMode;
        EventManager.onKnifeThrusted -= Continue;
        EventManager.onMenu -= MenuOn;
        EventManager.onRestart -= Restart;
        EventManager.onNewThrust -= SetEndlessThrustedPlatfom;
    }

    private void Start()
    {
        guiManager = FindObjectOfType<GuiManager>();
        gameManager = FindObjectOfType<GameManager>();
        soundController = FindObjectOfType<SoundController>();
        particlesManager = FindObjectOfType<ParticlesManager>();
        mode = GameMode.Meditation;
        endlessTvMessage = false;
        // Free lists are built once, from each child's active state at this point.
        PrepareGenerator();
    }

    /// <summary>
    /// Restores a saved Endless run. A saved genCountEndless of 0 means no run, so only the two
    /// counters are copied. Items are matched by name against root children, so names should be
    /// unique within each root.
    /// </summary>
    public void LoadEndlessParams(PlayerData playerData)
    {
        genCountEndless = playerData.genCountEndless;
        endlessThrustCountFromGoldenBag = playerData.endlessThrustCountFromGoldenBag;
        if (genCountEndless == 0)
            return;
        prevPosEndless = playerData.prevPosEndless;

        // Both loops run, so a match found in endlessNotRandom overrides one found in endless.
        var thrustedPlatformName = playerData.lastEndlessThrustedPlatformName;
        foreach (var item in endless)
        {
            if (((Transform)item).name == thrustedPlatformName)
            {
                lastEndlessThrustedPlatform = (Transform)item;
                break;
            }
        }
        foreach (var item in endlessNotRandom)
        {
            if (((Transform)item).name == thrustedPlatformName)
            {
                lastEndlessThrustedPlatform = (Transform)item;
                break;
            }
        }

        // idList and posList are parallel: the item named idList[i] goes to posList[i], so posList
        // must be at least as long as idList.
        var idList = playerData.activePoolEndlessName;
        var posList = playerData.activePoolEndlessPos;
        var endlessGoldenBagPlatformsName = playerData.endlessGoldenBagPlatformsName;
        // The bag queue is rebuilt in the root's child order, not the saved order.
        foreach (var item in endless)
        {
            if (endlessGoldenBagPlatformsName.Contains(((Transform)item).name))
                endlessGoldenBagPlatforms.Add((Transform)item);
        }

        // Each saved name is searched in every root, so a match in one root does not stop the
        // search in the others.
        for (int i = 0; i < idList.Count; i++)
        {
            foreach (var item in endless)
            {
                if (idList[i] == ((Transform)item).name)
                {
                    activePoolEndless.Add((Transform)item);
                    ((Transform)item).position = posList[i];
                    ((Transform)item).gameObject.SetActive(true);
                    break;
                }
            }
            foreach (var item in endlessStuff)
            {
                if (idList[i] == ((Transform)item).name)
                {
                    activePoolEndless.Add((Transform)item);
                    ((Transform)item).position = posList[i];
                    ((Transform)item).gameObject.SetActive(true);
                    // After the world position is applied, an item named "skin" has its local y
                    // overwritten with a fixed value.
                    if (((Transform)item).name == "skin")
                    {
                        ((Transform)item).localPosition = new Vector3(((Transform)item).localPosition.x, -4.3f, ((Transform)item).localPosition.z);
                    }
                    break;
                }
            }
            foreach (var item in endlessObstacles)
            {
                if (idList[i] == ((Transform)item).name)
                {
                    activePoolEndless.Add((Transform)item);
                    ((Transform)item).position = posList[i];
                    ((Transform)item).gameObject.SetActive(true);
                    break;
                }
            }
            foreach (var item in endlessCoins)
            {
                if (idList[i] == ((Transform)item).name)
                {
                    activePoolEndless.Add((Transform)item);
                    ((Transform)item).position = posList[i];
                    ((Transform)item).gameObject.SetActive(true);
                    break;
                }
            }
            // Background pieces are placed and shown but not added to activePoolEndless;
            // SaveEndlessParams writes them separately.
            foreach (var item in endlessBg)
            {
                if (idList[i] == ((Transform)item).name)
                {
                    ((Transform)item).position = posList[i];
                    ((Transform)item).gameObject.SetActive(true);
                    break;
                }
            }
            if (idList[i] == endlessTv.name)
            {
                activePoolEndless.Add(endlessTv);
                endlessTv.position = posList[i];
                endlessTv.gameObject.SetActive(true);
            }
        }

        // Shows the bag on the first restored queued platform that lies ahead of the last thrusted
        // platform.
        SpawnGoldenBag();
    }

    /// <summary>
    /// Nothing is written before the first thrust, or when the saved name already equals the
    /// current last platform; the second case is treated as no progress since the last save.
    /// </summary>
    public void SaveEndlessParams(PlayerData playerData)
    {
        if (lastEndlessThrustedPlatform == null)
            return;
        if (playerData.lastEndlessThrustedPlatformName == lastEndlessThrustedPlatform.name)
            return;
        playerData.genCountEndless = genCountEndless;
        playerData.endlessThrustCountFromGoldenBag = endlessThrustCountFromGoldenBag;
        playerData.prevPosEndless = prevPosEndless;
        playerData.lastEndlessThrustedPlatformName = lastEndlessThrustedPlatform.name;

        var idList = playerData.activePoolEndlessName;
        var posList = playerData.activePoolEndlessPos;
        var endlessGoldenBagPlatformsName = playerData.endlessGoldenBagPlatformsName;

        // The lists are cleared so this snapshot replaces the old entries rather than adding to
        // them.
        idList.Clear();
        posList.Clear();
        endlessGoldenBagPlatformsName.Clear();

        // Active items are written first, then every background child, into the same index order
        // that LoadEndlessParams reads.
        foreach (var item in activePoolEndless)
        {
            idList.Add(item.name);
            posList.Add(item.position);
        }
        foreach (var item in endlessBg)
        {
            idList.Add(((Transform)item).name);
            posList.Add(((Transform)item).position);
        }
        foreach (var item in endlessGoldenBagPlatforms)
        {
            endlessGoldenBagPlatformsName.Add(item.name);
        }
    }

    /// <summary>
    /// Clears only the counters; the active list and queue stay. With genCountEndless at 0 and
    /// prevPosEndless null, the next platform is treated as the first and placed at x.
    /// </summary>
    public void ResetData()
    {
        genCountEndless = 0;
        endlessThrustCountFromGoldenBag = 0;
        prevPosEndless = null;
    }

    public int GetThrustRange()
    {
        return endlessNextThrustRange;
    }

    /// <summary>
    /// Endless free lists take only children that are inactive at startup, so children already
    /// active stay out of them. The other modes take every child.
    /// </summary>
    private void PrepareGenerator()
    {
        foreach (var item in endless)
        {
            if (!((Transform)item).gameObject.activeSelf)
            {
                endlessPool.Add((Transform)item);
            }
        }
        foreach (var item in endlessStuff)
        {
            if (!((Transform)item).gameObject.activeSelf)
            {
                endlessStuffPool.Add((Transform)item);
            }
        }
        foreach (var item in endlessObstacles)
        {
            if (!((Transform)item).gameObject.activeSelf)
            {
                endlessObstaclesPool.Add((Transform)item);
            }
        }
        foreach (var item in endlessCoins)
        {
            if (!((Transform)item).gameObject.activeSelf)
            {
                endlessCoinsPool.Add((Transform)item);
            }
        }

        foreach (var item in meditation)
        {
            meditationPool.Add((Transform)item);
        }

        foreach (var item in trees)
        {
            treesPool.Add((Transform)item);
        }
        foreach (var item in treesTrunkLeft)
        {
            treesTrunkLeftPool.Add((Transform)item);
        }
        foreach (var item in treesTrunkRight)
        {
            treesTrunkRightPool.Add((Transform)item);
        }

        foreach (var item in target)
        {
            targetPool.Add((Transform)item);
        }
    }

    /// <summary>
    /// With next true the order is Meditation, Endless, Trees, Target and back to Meditation; false
    /// walks it backwards, so Meditation goes to Target.
    /// </summary>
    private void SwitchMode(bool next)
    {
        switch (mode)
        {
            case GameMode.Meditation:
                mode = next ? GameMode.Endless : GameMode.Target;
                break;
            case GameMode.Endless:
                mode = next ? GameMode.Trees : GameMode.Meditation;
                break;
            case GameMode.Trees:
                mode = next ? GameMode.Target : GameMode.Endless;
                break;
            case GameMode.Target:
                mode = next ? GameMode.Meditation : GameMode.Trees;
                break;
        }

        particlesManager.EmitModeParticles(mode, false);

        // In the menu only the mode changes, and the layout is built later by GenerateStart.
        if (gameManager.gameState != GameState.Menu)
            GenerateStart();
    }

    /// <summary>
    /// ResetGenerator runs first, so every idle item is back in its list and all roots are hidden.
    /// The chosen mode's roots are then shown before its Generate call, so spawned children appear
    /// under active parents.
    /// </summary>
    public void GenerateStart()
    {
        ResetGenerator();
        SetAmbientColor();
        MenuOff();
        switch (mode)
        {
            case GameMode.Endless:
                endless.gameObject.SetActive(true);
                endlessBg.gameObject.SetActive(true);
                endlessStuff.gameObject.SetActive(true);
                endlessObstacles.gameObject.SetActive(true);
                endlessCoins.gameObject.SetActive(true);
                endlessNotRandom.gameObject.SetActive(true);
                GenerateEndless();
                guiManager.SetMode();
                break;
            case GameMode.Meditation:
                meditation.gameObject.SetActive(true);
                GenerateMeditation();
                guiManager.SetMode();
                break;
            case GameMode.Trees:
                trees.gameObject.SetActive(true);
                treesTrunkRight.gameObject.SetActive(true);
                treesTrunkLeft.gameObject.SetActive(true);
                GenerateTrees();
                guiManager.SetMode();
                break;
            case GameMode.Target:
                target.gameObject.SetActive(true);
                GenerateTarget();
                guiManager.SetMode();
                break;
        }
        soundController.SwitchSoundMode(mode);
        particlesManager.EmitModeParticles(mode, false);
    }

    /// <summary>
    /// Only Trees mode rebuilds on restart; the other modes, and the menu state, ignore the event.
    /// </summary>
    private void Restart()
    {
        if (gameManager.gameState == GameState.Menu)
            return;
        switch (mode)
        {
            case GameMode.Endless:
                break;
            case GameMode.Meditation:
                break;
            case GameMode.Trees:
                RestartForTreesMode();
                GenerateTrees();
                break;
            case GameMode.Target:
                break;
        }
    }

    /// <summary>
    /// A hit on a child tagged EndlessMovedPlatform is mapped to its parent, so a moving part
    /// counts as its platform.
    /// </summary>
    private void SetEndlessThrustedPlatfom(ref Collider col, bool changeDirection)
    {
        if (mode != GameMode.Endless)
            return;
        Transform curTransform = col.transform;
        if (curTransform.CompareTag("EndlessMovedPlatform"))
        {
            curTransform = curTransform.parent;
        }
        // The TV reward runs on any hit on the TV platform, even when changeDirection is false,
        // and is skipped when no-ads was bought, no rewarded video is loaded, or the video limit
        // is reached.
        if (curTransform == endlessTv && !gameManager.IsNoAdsPurchased() && gameManager.IsRewardedVideoLoaded() && gameManager.CheckVideoLimit())
        {
            gameManager.ShowRewardedVideo(() =>
            {
                gameManager.SetMoney(30);
            }, "TV");
        }
        if (!changeDirection)
            return;
        // Walks activePoolEndless after the last thrusted platform, counting endless platforms and
        // the TV up to and including the hit one. For example, [P1 last, stuff, P2, coin, P3 hit]
        // gives 2. If the last platform is not in the list, IndexOf returns -1 and the walk starts
        // at 0. If the hit is never found, every later platform is counted.
        endlessNextThrustRange = 0;
        int lastPlatformIndex = activePoolEndless.IndexOf(lastEndlessThrustedPlatform);
        for (int i = lastPlatformIndex + 1; i < activePoolEndless.Count; i++)
        {
            if (activePoolEndless[i] == curTransform)
            {
                endlessNextThrustRange++;
                break;
            }
            if (activePoolEndless[i].parent == endless || activePoolEndless[i] == endlessTv)
                endlessNextThrustRange++;
        }
        endlessThrustCountFromGoldenBag += endlessNextThrustRange;
        lastEndlessThrustedPlatform = curTransform;
    }

    /// <summary>
    /// In Endless this extends the track ahead of the knife. In Trees it adds groups and records
    /// the flag height from the knife position pos.
    /// </summary>
    private void Continue(Vector3 pos, bool newThrust)
    {
        switch (mode)
        {
            case GameMode.Endless:
                GenerateEndless();
                break;
            case GameMode.Meditation:
                break;
            case GameMode.Trees:
                GenerateTrees();
                SaveFlagPos(pos);
                break;
            case GameMode.Target:
                break;
        }
    }

    private void SetAmbientColor()
    {
        // While the GUI is in its Weapons state, the ambient light is left as it is.
        if (guiManager.GetCurrentGuiState() == GuiState.Weapons)
            return;
        switch (mode)
        {
            case GameMode.Endless:
                RenderSettings.ambientLight = endlessColor;
                break;
            case GameMode.Meditation:
                RenderSettings.ambientLight = meditationColor;
                break;
            case GameMode.Trees:
                RenderSettings.ambientLight = treesColor;
                break;
            case GameMode.Target:
                RenderSettings.ambientLight = targetColor;
                break;
        }
    }

    /// <summary>
    /// Builds 13 entries whose index matches the number in each file name: 0 and 1 come from the
    /// Zen folder, and 2 to 12 from the Target folder. A missing asset, or one that is not a
    /// texture, leaves that entry's light texture null, because the as cast yields null.
    /// </summary>
    private void LoadLightMapsData()
    {
        LightmapData[] lightmapData = new LightmapData[13];
        lightmapData[0] = new LightmapData();
        lightmapData[0].lightmapLight = Resources.Load("LightMaps/Zen/Lightmap-0_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[1] = new LightmapData();
        lightmapData[1].lightmapLight = Resources.Load("LightMaps/Zen/Lightmap-1_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[2] = new LightmapData();
        lightmapData[2].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-2_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[3] = new LightmapData();
        lightmapData[3].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-3_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[4] = new LightmapData();
        lightmapData[4].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-4_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[5] = new LightmapData();
        lightmapData[5].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-5_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[6] = new LightmapData();
        lightmapData[6].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-6_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[7] = new LightmapData();
        lightmapData[7].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-7_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[8] = new LightmapData();
        lightmapData[8].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-8_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[9] = new LightmapData();
        lightmapData[9].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-9_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[10] = new LightmapData();
        lightmapData[10].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-10_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[11] = new LightmapData();
        lightmapData[11].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-11_comp_light", typeof(Texture2D)) as Texture2D;
        lightmapData[12] = new LightmapData();
        lightmapData[12].lightmapLight = Resources.Load("LightMaps/Target/Lightmap-12_comp_light", typeof(Texture2D)) as Texture2D;
        LightmapSettings.lightmaps = lightmapData;
    }

    public void EndlessTVInit(bool value)
    {
        // Shows or hides the TV's first child, and does nothing when the value has not changed.
        if (endlessTvMessage == value)
            return;
        endlessTvMessage = value;
        endlessTv.GetChild(0).gameObject.SetActive(value);
    }

    #region EndlessMode

    /// <summary>
    /// When the first child is tagged EndlessMovedPlatform, that child is passed to
    /// EventManager.FirstGeneration instead of tr.
    /// </summary>
    private void FirstGeneration(Transform tr)
    {
        if (tr.childCount > 0)
        {
            Transform child = tr.GetChild(0);
            if (child != null && child.CompareTag("EndlessMovedPlatform"))
                tr = child;
        }
        EventManager.FirstGeneration(tr);
    }

    /// <summary>
    /// Places one platform per call, with an optional coin, obstacle and stuff item, then calls
    /// CheckEndlessPool. That method recycles old items and calls back here while the active count
    /// is below the minimum, so one call fills the track ahead. If the active list is already full,
    /// only a pending respawn is handled.
    /// </summary>
    private void GenerateEndless()
    {
        GenerateEndlessBg();
        if (endlessPool.Count == 0)
        {
            CheckEndlessPool();
            return;
        }

        if (activePoolEndless.Count >= endlessModeMinActivePool)
        {
            if (respawnEndless)
            {
                FirstGeneration(lastEndlessThrustedPlatform);
                respawnEndless = false;
            }
            CheckEndlessPool();
            return;
        }

        Transform platform;
        // The TV is chosen when genCountEndless is a nonzero multiple of endlessTVRepeat; it is
        // not in endlessPool, so the Remove below just returns false for it.
        if (genCountEndless == 0 || genCountEndless % endlessTVRepeat != 0)
        {
            platform = endlessPool[Random.Range(0, endlessPool.Count)];
        }
        else {
            platform = endlessTv;
        }
        endlessPool.Remove(platform);
        activePoolEndless.Add(platform);
        platform.gameObject.SetActive(true);

        PlatformControl platformControl = platform.GetComponent<PlatformControl>();
        float width = platformControl.width;
        float maxHeight = platformControl.selfUp;
        float minHeight = platformControl.selfDown;
        // Later platforms start a random gap after prevPosEndless, computed by GetSpawnEndlessX.
        float spawnX = (prevPosEndless == null) ? x : GetSpawnEndlessX(ref width);
        // Top and Middle platforms get a random y between selfDown and selfUp, and Bottom keeps
        // its y; a platform with any other tag keeps its previous position.
        switch (platform.tag)
        {
            case "EndlessTop":
            case "EndlessMiddle":
                platform.position = new Vector3(spawnX, Random.Range(minHeight, maxHeight), 0);
                break;
            case "EndlessBottom":
                platform.position = new Vector3(spawnX, platform.position.y, 0);
                break;
        }

        // Vertical band around the platform that GenerateEndlessStuff keeps clear.
        float spawnYmax = platform.position.y + platformControl.heightUp;
        float spawnYmin = platform.position.y - platformControl.heightDown;

        // The coin goes into the gap between the previous right edge and the new left edge, so it
        // is called before prevPosEndless moves on.
        GenerateCoin(prevPosEndless, spawnX - width * 0.5f, platform.position.y);

        prevPosEndless = spawnX + width * 0.5f;

        // Checked before the obstacle step, because a platform that just got the bag gets no
        // obstacle.
        bool isSpawnGoldenBag = SetGoldenBagPlatform(ref platform);

        // The three branches exclude each other: the very first platform becomes the thrusted
        // start, a respawn after a reset resends the last thrusted platform, and only otherwise
        // can an obstacle spawn.
        if (genCountEndless == 0)
        {
            FirstGeneration(platform);
            respawnEndless = false;
            lastEndlessThrustedPlatform = platform;
        }
        else if (respawnEndless)
        {
            FirstGeneration(lastEndlessThrustedPlatform);
            respawnEndless = false;
        }
        else if (platformControl.canSpawnObstacle && !isSpawnGoldenBag)
        {
            GenerateEndlessObstacle(spawnX, width, platform.position.y);
        }

        GenerateEndlessStuff(platform.tag, spawnX, spawnYmax, spawnYmin);
        genCountEndless++;
        CheckEndlessPool();
    }

    /// <summary>
    /// Skipped when there is no previous platform, no free coin, minY above 45 (minY + 15 must not
    /// exceed 60) or a failed roll. Example: gap edges 100 and 120 with minY 10 give x 103.5 to
    /// 116.5 and y 25 to 60.
    /// </summary>
    private void GenerateCoin(float? minX, float maxX, float minY)
    {
        if (minX == null || endlessCoinsPool.Count == 0 || minY + 15 > 60 || Random.Range(0, 100) > endlessCoinsRatio)
            return;
        Transform spawnCoin = endlessCoinsPool[0];
        endlessCoinsPool.Remove(spawnCoin);
        activePoolEndless.Add(spawnCoin);
        spawnCoin.position = new Vector3(Random.Range(minX.Value + 3.5f + 0f, maxX - 3.5f - 0f),
            Random.Range(minY + 15, 60), 0f);
        spawnCoin.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns a collected coin to its free list and hides it; the ref parameter is not reassigned.
    /// </summary>
    public void RemoveCoin(ref Transform tr)
    {
        activePoolEndless.Remove(tr);
        endlessCoinsPool.Add(tr);
        tr.gameObject.SetActive(false);
    }

    /// <summary>
    /// With endlessGoldenBagRepeat 5, generations 5, 10 and 15 are queued. The return value is true
    /// only when a bag is spawned in this call, and the bag may go to an older queued platform
    /// rather than targetPlatform.
    /// </summary>
    private bool SetGoldenBagPlatform(ref Transform targetPlatform)
    {
        bool bagPlaced = false;
        if (genCountEndless == 0)
            return bagPlaced;
        if (genCountEndless % endlessGoldenBagRepeat == 0)
            endlessGoldenBagPlatforms.Add(targetPlatform);
        if (endlessGoldenBagPlatforms.Count > 0 && !spawnedGoldenBag)
        {
            SpawnGoldenBag();
            bagPlaced = true;
        }
        return bagPlaced;
    }

    /// <summary>
    /// On respawn, for example, a counter of 12 with repeat 5 becomes 7, the queue head is dropped,
    /// and since 7 is at least 5 the counter becomes 7 % 5 = 2.
    /// </summary>
    public void SpawnGoldenBag(bool respawn = false)
    {
        if (respawn)
        {
            endlessThrustCountFromGoldenBag = endlessThrustCountFromGoldenBag - endlessGoldenBagRepeat;
            if (endlessGoldenBagPlatforms.Count > 0)
                endlessGoldenBagPlatforms.RemoveAt(0);
            if (endlessThrustCountFromGoldenBag >= endlessGoldenBagRepeat)
                endlessThrustCountFromGoldenBag = endlessThrustCountFromGoldenBag % endlessGoldenBagRepeat;
        }
        if (lastEndlessThrustedPlatform != null)
        {
            for (int i = 0; i < endlessGoldenBagPlatforms.Count; i++)
            {
                // Drops queued platforms at or behind the last thrusted x; i-- keeps the loop on
                // the element that moved into the removed slot.
                if (endlessGoldenBagPlatforms[i].position.x <= lastEndlessThrustedPlatform.position.x)
                {
                    endlessGoldenBagPlatforms.RemoveAt(i);
                    i--;
                }
            }
        }
        if (endlessGoldenBagPlatforms.Count == 0)
        {
            spawnedGoldenBag = false;
            return;
        }
        Transform currentPlatform = endlessGoldenBagPlatforms[0];
        // GetChild(0) needs the chosen platform to have at least one child.
        if (currentPlatform.childCount > 0)
        {
            Transform child = currentPlatform.GetChild(0);
            if (child != null && child.CompareTag("EndlessMovedPlatform"))
            {
                // SetParent keeps the world position, and the bag is then snapped onto the moving
                // child so it rides along with it.
                endlessGoldenBag.SetParent(child, true);
                endlessGoldenBag.transform.position = child.position;
            }
            else {
                endlessGoldenBag.SetParent(currentPlatform, true);
                endlessGoldenBag.transform.position = currentPlatform.position;
            }
        }
        // Turning the bag off and on again makes its components get OnDisable and OnEnable even
        // when it is already shown.
        if (endlessGoldenBag.gameObject.activeSelf)
            endlessGoldenBag.gameObject.SetActive(false);
        endlessGoldenBag.gameObject.SetActive(true);
        spawnedGoldenBag = true;
    }

    public int GetDistanceToGoldenBug()
    {
        // Platforms counted by SetEndlessThrustedPlatfom since the last respawn reduction.
        return endlessThrustCountFromGoldenBag;
    }

    private float GetSpawnEndlessX(ref float width)
    {
        // Integer Random.Range(10, 20) gives 10 to 19. Example: prevPosEndless 100 and width 20
        // give a centre of 120 to 129. The width is only read.
        return (float)prevPosEndless + width * 0.5f + UnityEngine.Random.Range(10, 20);
    }
    
    /// <summary>
    /// The tag parameter is the new platform's tag. A stuff item leaves its free list only if it is
    /// actually placed; an item with any other tag is activated where it stands.
    /// </summary>
    private void GenerateEndlessStuff(string tag, float spawnX, float spawnYmax, float spawnYmin)
    {
        if (endlessStuffPool.Count == 0)
            return;
        Transform platform = endlessStuffPool[Random.Range(0, endlessStuffPool.Count)];
        StuffControl st = platform.GetComponent<StuffControl>();
        float minX = spawnX - endlessStuffOffset;
        float maxX = spawnX + endlessStuffOffset;
        switch (platform.tag)
        {
            case "EndlessTop":
                float y = 0;
                // Example: a band top of 40 with heightDown 5 gives y from 45 to 60. If that does
                // not fit below 60, the item is placed under the band instead, provided that stays
                // above 20; otherwise nothing is placed.
                if (spawnYmax + st.heightDown < 60)
                    y = Random.Range(spawnYmax + st.heightDown, 60);
                else if (spawnYmin - st.heightUp > 20)
                    y = Random.Range(spawnYmin - st.heightUp, 20);
                else
                    return;
                platform.position = new Vector3(Random.Range(minX, maxX), y, platform.position.z);
                break;
            case "EndlessMiddle":
                // Middle stuff is placed past the last right edge and pushes prevPosEndless
                // forward, so the next platform starts after it.
                platform.position = new Vector3((float)prevPosEndless + st.width, Random.Range(st.heightDown, st.heightUp), platform.position.z);
                prevPosEndless = prevPosEndless + st.width + endlessStuffOffset;
                break;
            case "EndlessBottom":
                // A Bottom item is skipped when the new platform is also Bottom, or when the
                // platform band reaches below the item's top.
                if (platform.tag == tag)
                    return;
                if (spawnYmin < platform.position.y + st.heightUp)
                    return;
                platform.position = new Vector3(Random.Range(minX, maxX), platform.position.y, platform.position.z);
                break;
        }
        endlessStuffPool.Remove(platform);
        activePoolEndless.Add(platform);
        platform.gameObject.SetActive(true);
    }
    
    private void GenerateEndlessObstacle(float center, float width, float height)
    {
        // Example: width 40 at centre 100 gives x from 84.8 to 115.2. With an obstacle zone of 5,
        // a roll between 95 and 105 cancels the obstacle, with no retry.
        if (endlessObstaclesPool.Count == 0 || Random.Range(0, 100) > endlessObstacleRatio)
            return;
        Transform obstacle = endlessObstaclesPool[Random.Range(0, endlessObstaclesPool.Count)];
        Vector3 newPos = new Vector3(
            UnityEngine.Random.Range(center - width * 0.38f, center + width * 0.38f),
            height,
            obstacle.position.z
            );
        if (newPos.x > center - endlessObstacleZone && newPos.x < center + endlessObstacleZone)
            return;
        obstacle.position = newPos;
        endlessObstaclesPool.Remove(obstacle);
        activePoolEndless.Add(obstacle);
        obstacle.gameObject.SetActive(true);
    }
    
    private void CheckEndlessPool()
    {
        // Items far behind the knife are sorted back by parent and stay active in the scene until
        // reused. An item under none of the four roots, such as one parented elsewhere, is only
        // dropped from the list.
        for (int i = 0; i < activePoolEndless.Count; i++)
        {
            Transform platform = activePoolEndless[i];
            if (platform.transform.position.x + endlessModeResetDistance < gameManager.GetKnifePositionX())
            {
                activePoolEndless.Remove(platform);
                if (platform.parent == endless)
                {
                    endlessPool.Add(platform);
                }
                else if (platform.parent == endlessStuff)
                {
                    endlessStuffPool.Add(platform);
                }
                else if (platform.parent == endlessObstacles)
                {
                    endlessObstaclesPool.Add(platform);
                }
                else if (platform.parent == endlessCoins)
                {
                    endlessCoinsPool.Add(platform);
                }
            }

        }

        // Refills through GenerateEndless, which calls this method again, until the minimum is
        // reached.
        if (activePoolEndless.Count < endlessModeMinActivePool)
        {
            GenerateEndless();
        }
    }

    private void GenerateEndlessBg()
    {
        foreach (Transform t in endlessBg)
        {
            // A background piece more than 150 behind the knife jumps 325 forward; for example, x
            // 0 with the knife at 151 moves to 325.
            if (t.transform.position.x + 150 < gameManager.GetKnifePositionX())
            {
                t.position = new Vector3(t.position.x + 325, t.position.y, t.position.z);
            }
        }
        endlessLight.gameObject.SetActive(true);
    }

    private void ResetEndlessBg()
    {
        // Only the light is hidden here; ResetGenerator hides the background root itself.
        endlessLight.gameObject.SetActive(false);
    }
    
    #endregion EndlessMode

    #region TreesMode

    private void GenerateTrees()
    {
        if (treesPool.Count == 0)
        {
            CheckTreesPool();
            return;
        }

        // Example with a group height of 100: the first group sits at y 0 and leaves prevPosTrees
        // at 50, the next at 100 with prevPosTrees 150, and so on.
        float posY = (prevPosTrees == null) ? 0 : (float)prevPosTrees + treesModeGroupHeight * 0.5f;
        // Stops once the next group would sit more than treesModeSpawnDistance above the knife.
        if (posY != 0 && gameManager.GetKnifePositionY() + treesModeSpawnDistance < posY)
        {
            CheckTreesPool();
            return;
        }

        Transform platform;
        // A posY of 0 marks the first group, which always uses treesPoolStart; that piece is not
        // in treesPool, so Remove does nothing for it.
        if (posY != 0)
            platform = treesPool[Random.Range(0, treesPool.Count)];
        else
            platform = treesPoolStart;
        treesPool.Remove(platform);
        activePool.Add(platform);
        platform.position = new Vector3(0, posY, 0);
        prevPosTrees = posY + treesModeGroupHeight * 0.5f;

        // Only the first group sends FirstGeneration and shows the background and the high-score
        // flag.
        if (genCountTrees == 0)
        {
            FirstGeneration(platform.GetChild(0));
            GenerateTreesBg();
            GenerateFlag();
        }

        platform.gameObject.SetActive(true);
        // Both trunk sides are filled within this group's vertical span.
        GenerateTrunks(treesTrunkLeftPool, platform.position.y);
        GenerateTrunks(treesTrunkRightPool, platform.position.y);

        CheckTreesPool();
    }

    private void GenerateFlag()
    {
        // The flag height is stored in units of 30 world y. Below 1 no flag is shown; 4.7 puts the
        // flag at y 141 with the label "4".
        float flagY = gameManager.TreesFlagHeight;
        if (flagY < 1)
            return;
        treesFlag.position = new Vector3(treesFlag.position.x, flagY * 30, treesFlag.position.z);
        TextMesh t = treesFlag.GetComponentInChildren<TextMesh>(true);
        t.text = string.Format("{0}", (int)flagY);
        treesFlag.gameObject.SetActive(true);
    }

    private void SaveFlagPos(Vector3 pos)
    {
        float flagY = gameManager.TreesFlagHeight;
        // A knife at y 150 gives 5, and the stored height only ever increases here.
        float curY = pos.y / 30;
        if (curY > flagY)
        {
            gameManager.TreesFlagHeight = curY;
        }
    }

    /// <summary>
    /// Example: y 0, offset 5 and height 100 give 5 to 95. The first group, where prevPosTrees
    /// equals half the height, starts 20 units higher at 25. With 3 trunks (1 to 4 are possible),
    /// each gets a 23.3-unit slice, so trunks stay in order without overlapping slices.
    /// </summary>
    private void GenerateTrunks(List<Transform> trunksPool, float y)
    {
        float minY = y + treesModeTrunksOffset;
        float maxY = y + treesModeGroupHeight - treesModeTrunksOffset;
        if (prevPosTrees == treesModeGroupHeight * 0.5f)
            minY = minY + treesModeGroupHeight * 0.2f;
        int trunksCount = UnityEngine.Random.Range(1, 5);
        float height = (maxY - minY) / trunksCount;
        for (int i = 0; i < trunksCount; i++)
        {
            if (trunksPool.Count == 0)
            {
                return;
            }
            float newY = UnityEngine.Random.Range(minY, minY + height);
            Transform trunk = trunksPool[Random.Range(0, trunksPool.Count)];
            trunksPool.Remove(trunk);
            activePool.Add(trunk);
            trunk.position = new Vector3(trunk.position.x, newY, trunk.position.z);
            trunk.gameObject.SetActive(true);
            minY += height;
        }
    }

    private void CheckTreesPool()
    {
        // The counter rises on each call, so genCountTrees counts pool checks rather than groups.
        genCountTrees++;
        for (int i = 0; i < activePool.Count; i++)
        {
            Transform platform = activePool[i];
            // Items more than treesModeResetDistance below the knife go back to their free lists
            // by parent; an item under none of the three roots is only dropped from the list.
            if (platform.transform.position.y + treesModeResetDistance < gameManager.GetKnifePositionY())
            {
                activePool.Remove(platform);
                if (platform.parent == trees)
                {
                    treesPool.Add(platform);
                }
                else if (platform.parent == treesTrunkLeft)
                {
                    treesTrunkLeftPool.Add(platform);
                }
                else if (platform.parent == treesTrunkRight)
                {
                    treesTrunkRightPool.Add(platform);
                }
            }

        }

        // Refills through GenerateTrees, which calls back here, until enough items are active or
        // spawning stops.
        if (activePool.Count < treesModeMinActivePool)
        {
            GenerateTrees();
        }
    }

    private void GenerateTreesBg()
    {
        treesBg.gameObject.SetActive(true);
        treesLight.gameObject.SetActive(true);
    }

    private void ResetTreesBg()
    {
        treesBg.gameObject.SetActive(false);
        treesLight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hands out the four inspector colours; of these, SetAmbientColor uses only treesColor.
    /// </summary>
    public void GetTreesColors(out Color color, out Color color2, out Color color3, out Color color4)
    {
        color = treesColor;
        color2 = treesColor2;
        color3 = treesColor3;
        color4 = treesColor4;
    }

    #endregion TreesMode

    #region MeditationMode
    /// <summary>
    /// meditationPool must not be empty. GenerateStart runs ResetGenerator first, which puts the
    /// previous layout back into it.
    /// </summary>
    private void GenerateMeditation()
    {
        Transform platform = meditationPool[Random.Range(0, meditationPool.Count)];
        meditationPool.Remove(platform);
        activePool.Add(platform);
        platform.gameObject.SetActive(true);
        FirstGeneration(platform);
        GenerateMeditationBg();
    }

    private void GenerateMeditationBg()
    {
        meditationBg.gameObject.SetActive(true);
        meditationLight.gameObject.SetActive(true);
    }

    private void ResetMeditationBg()
    {
        meditationBg.gameObject.SetActive(false);
        meditationLight.gameObject.SetActive(false);
    }
    #endregion MeditationMode

    #region TargetMode
    /// <summary>
    /// Like Meditation, this needs a non-empty targetPool, and FirstGeneration is sent for the
    /// layout's first child.
    /// </summary>
    private void GenerateTarget()
    {
        Transform platform = targetPool[Random.Range(0, targetPool.Count)];
        targetPool.Remove(platform);
        activePool.Add(platform);
        platform.gameObject.SetActive(true);
        targetLight.gameObject.SetActive(true);
        FirstGeneration(platform.GetChild(0));
    }

    // Use only in Target mode
    private void RandomiseTarget()
    {
        if (mode != GameMode.Target)
            return;
        // Moves the second child of the first active item to a random integer y from -10 to 49.
        Transform platform = activePool[0].GetChild(1).transform;
        platform.position = new Vector3(platform.position.x, Random.Range(-10, 50), platform.position.z);
    }
    #endregion TargetMode

    #region Menu & Reset
    private void MenuOn()
    {
        // Everything is returned and hidden, and then the menu is shown with fixed ambient light.
        ResetGenerator();
        menu.gameObject.SetActive(true);
        particlesManager.EmitModeParticles(mode, true);
        RenderSettings.ambientLight = new Color(0.37f, 0.4f, 0.45f);
    }

    private void MenuOff()
    {
        menu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every root, then deactivates the free items of Meditation, Trees and Target. Active
    /// items are sorted back into free lists by tag and then by parent.
    /// </summary>
    private void ResetGenerator()
    {
        endless.gameObject.SetActive(false);
        endlessBg.gameObject.SetActive(false);
        endlessStuff.gameObject.SetActive(false);
        endlessObstacles.gameObject.SetActive(false);
        endlessCoins.gameObject.SetActive(false);
        endlessNotRandom.gameObject.SetActive(false);
        meditation.gameObject.SetActive(false);
        trees.gameObject.SetActive(false);
        treesTrunkRight.gameObject.SetActive(false);
        treesTrunkLeft.gameObject.SetActive(false);
        treesFlag.gameObject.SetActive(false);
        target.gameObject.SetActive(false);
        targetLight.gameObject.SetActive(false);

        foreach (Transform platform in meditationPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in treesPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in treesTrunkLeftPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in treesTrunkRightPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in targetPool)
        {
            platform.gameObject.SetActive(false);
        }

        foreach (Transform activePlatform in activePool)
        {
            switch (activePlatform.tag)
            {
                case "Meditation":
                    meditationPool.Add(activePlatform);
                    break;
                case "EndlessTop":
                case "EndlessBottom":
                case "EndlessMiddle":
                case "EndlessObstacles":
                case "EndlessCoins":
                    if (activePlatform.parent == endless)
                    {
                        endlessPool.Add(activePlatform);
                    }
                    else if (activePlatform.parent == endlessStuff)
                    {
                        endlessStuffPool.Add(activePlatform);
                    }
                    else if (activePlatform.parent == endlessObstacles)
                    {
                        endlessObstaclesPool.Add(activePlatform);
                    }
                    else if (activePlatform.parent == endlessCoins)
                    {
                        endlessCoinsPool.Add(activePlatform);
                    }
                    break;
                case "Trees":
                case "TreesTrunk":
                    if (activePlatform.parent == trees)
                    {
                        treesPool.Add(activePlatform);
                    }
                    else if (activePlatform.parent == treesTrunkLeft)
                    {
                        treesTrunkLeftPool.Add(activePlatform);
                    }
                    else if (activePlatform.parent == treesTrunkRight)
                    {
                        treesTrunkRightPool.Add(activePlatform);
                    }
                    break;
                case "Target":
                    targetPool.Add(activePlatform);
                    break;

            }

            // Every active item is hidden, including one whose tag matches no case, which is then
            // not added to any free list.
            activePlatform.gameObject.SetActive(false);
        }

        activePool.Clear();

        ResetEndlessBg();
        ResetMeditationBg();
        ResetTreesBg();

        genCountTrees = 0;

        // The Endless counters and activePoolEndless are kept here, so only the start x and the
        // Trees state are reset.
        x = -10;
        prevPosTrees = null;

        // Makes the next GenerateEndless resend FirstGeneration for the last thrusted platform
        // instead of adding a new start.
        respawnEndless = true;
    }

    /// <summary>
    /// Works like ResetGenerator but only for Trees. The roots stay active, every activePool item
    /// is hidden, and only Trees-tagged items go back to their lists, so GenerateTrees can rebuild
    /// from y 0 right after.
    /// </summary>
    private void RestartForTreesMode()
    {
        SetAmbientColor();

        foreach (Transform platform in treesPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in treesTrunkLeftPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in treesTrunkRightPool)
        {
            platform.gameObject.SetActive(false);
        }
        foreach (Transform platform in activePool)
        {
            switch (platform.tag)
            {
                case "Trees":
                case "TreesTrunk":
                    if (platform.parent == trees)
                    {
                        treesPool.Add(platform);
                    }
                    else if (platform.parent == treesTrunkLeft)
                    {
                        treesTrunkLeftPool.Add(platform);
                    }
                    else if (platform.parent == treesTrunkRight)
                    {
                        treesTrunkRightPool.Add(platform);
                    }
                    break;
            }

            platform.gameObject.SetActive(false);
        }

        activePool.Clear();

        genCountTrees = 0;
        prevPosTrees = null;
    }

    #endregion Menu & Reset
}
