/*
 * Converts between PlayerData and a flat [Serializable] copy whose field types JSON can hold. The
 * constructor copies each field across, and implicit conversions turn DateTime values into
 * JsonDateTime and the nullable float into JsonNullableFloat. GetPlayerData goes the other way,
 * swaps each null list or string for an empty one, and shifts lastShopGetCoins to local time. Both
 * directions assign lists by reference, so the two objects share any list that was present. A
 * field added to PlayerData is saved only if it is added here and copied in both methods.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;

namespace Scripts.Tools
{
    /// <summary>
    /// JsonUtility form of PlayerData: dates as JsonDateTime, the nullable float as JsonNullableFloat.
    /// </summary>
    [Serializable]
    public class JsonPlayerData
    {
        /// <summary>
        /// These five timestamps are written through JsonDateTime's conversion from DateTime and
        /// read back through its conversion to DateTime.
        /// </summary>
        public JsonDateTime lastGachaSpinDate;
        public JsonDateTime lastBeesFalling;
        public JsonDateTime lastShopGetCoins;
        public JsonDateTime lastNewSale;
        public JsonDateTime lastEndlessNewRecordShare;

        /// <summary>
        /// Field names are the JSON keys, so renaming any field here makes existing saves lose its
        /// value; a key absent from the JSON leaves an int at 0.
        /// </summary>
        public int gachaOpenCount;
        public int gachaWeaponsCount;

        public int coins;
        public int purchasedCoins;

        public float treesMaxHeight;
        public float treesFlagHeight;

        public int endlessTotalObjects;
        public int meditationMaxThrust;

        public int targetMaxCombo;

        /// <summary>
        /// Lists may come back null from the JSON, and GetPlayerData then swaps in an empty one.
        /// </summary>
        public List<int> basicWeapons;
        public List<int> allWeapons;

        public int throws;
        public int meditationThrows;
        public int treesThrows;
        public int endleesThrows;
        public int targetThrows;
        public int rowThrows;

        public int gameVisit;

        /// <summary>
        /// Stored through ItemState's underlying int, so reordering that enum changes what existing
        /// saves mean.
        /// </summary>
        public List<ItemState> weaponStates;
        /// <summary>
        /// These per-weapon lists are kept separately, and nothing here checks that their lengths
        /// match weaponStates.
        /// </summary>
        public List<bool> weaponsNovelty;
        public List<bool> weaponsSale;
        public List<float> weaponsAdsPrice;

        /// <summary>
        /// Stored as AchivmentState's ints: Closed 0, Open 1, Rewarded 2.
        /// </summary>
        public List<AchivmentState> achivmentStates;

        /// <summary>
        /// A flag whose key is absent from the JSON reads as false.
        /// </summary>
        public bool noAds;
        public bool starterPack;
        public bool weaponsPack1;
        public bool weaponsPack2;
        public bool weaponsPack3;
        public bool weaponsPack4;
        public bool weaponsPack5;
        public bool weaponsPack6;

        public bool mediationTutor;
        public bool endlessTutor;
        public bool treesTutor;
        public bool targetTutor;
        public bool buyNewKnifeTutor;
        public bool collectComboTutor;
        public bool nextTapTutor;
        public bool fullTutor;
        public bool shopFirstTutor;
        public bool shopSecondTutor;
        public bool shopThirdTutor;
        public bool newModsTutor;
        public bool gotoNextModsTutor;
        public bool swipeTutor;

        public bool firstSwipeKnife;

        /// <summary>
        /// A null here becomes an empty string in GetPlayerData.
        /// </summary>
        public string lastEndlessThrustedPlatformName;
        public int genCountEndless;
        public int endlessThrustCountFromGoldenBag;
        /// <summary>
        /// Filled from PlayerData's field by plain assignment, so both directions of the conversion
        /// live in JsonNullableFloat.
        /// </summary>
        public JsonNullableFloat prevPosEndless;

        /// <summary>
        /// Positions and names are two lists, each copied on its own, with no check that they stay
        /// the same length.
        /// </summary>
        public List<SerializableVector3> activePoolEndlessPos;
        public List<string> activePoolEndlessName;
        public List<string> endlessGoldenBagPlatformsName;

        public string language;

        /// <summary>
        /// Used when the object is made before its fields are filled, as when reading JSON; until
        /// then every list and string is null.
        /// </summary>
        public JsonPlayerData()
        {
        }

        /// <summary>
        /// Reads each field of data with no null checks, so data must not be null; lists are shared
        /// with data, not cloned.
        /// </summary>
        public JsonPlayerData(PlayerData data)
        {
            lastGachaSpinDate = data.lastGachaSpinDate;
            lastBeesFalling = data.lastBeesFalling;
            lastShopGetCoins = data.lastShopGetCoins;
            lastNewSale = data.lastNewSale;
            lastEndlessNewRecordShare = data.lastEndlessNewRecordShare;
            gachaOpenCount = data.gachaOpenCount;
            gachaWeaponsCount = data.gachaWeaponsCount;
            coins = data.coins;
            purchasedCoins = data.purchasedCoins;
            treesMaxHeight = data.treesMaxHeight;
            treesFlagHeight = data.treesFlagHeight;
            endlessTotalObjects = data.endlessTotalObjects;
            meditationMaxThrust = data.meditationMaxThrust;
            targetMaxCombo = data.targetMaxCombo;
            // This is the same list instance as in data, so editing one changes the other.
            basicWeapons = data.basicWeapons;
            allWeapons = data.allWeapons;
            throws = data.throws;
            meditationThrows = data.meditationThrows;
            treesThrows = data.treesThrows;
            endleesThrows = data.endleesThrows;
            targetThrows = data.targetThrows;
            rowThrows = data.rowThrows;
            gameVisit = data.gameVisit;
            weaponStates = data.weaponStates;
            weaponsNovelty = data.weaponsNovelty;
            weaponsSale = data.weaponsSale;
            weaponsAdsPrice = data.weaponsAdsPrice;
            achivmentStates = data.achivmentStates;
            noAds = data.noAds;
            starterPack = data.starterPack;
            weaponsPack1 = data.weaponsPack1;
            weaponsPack2 = data.weaponsPack2;
            weaponsPack3 = data.weaponsPack3;
            weaponsPack4 = data.weaponsPack4;
            weaponsPack5 = data.weaponsPack5;
            weaponsPack6 = data.weaponsPack6;
            mediationTutor = data.mediationTutor;
            endlessTutor = data.endlessTutor;
            treesTutor = data.treesTutor;
            targetTutor = data.targetTutor;
            buyNewKnifeTutor = data.buyNewKnifeTutor;
            collectComboTutor = data.collectComboTutor;
            nextTapTutor = data.nextTapTutor;
            fullTutor = data.fullTutor;
            shopFirstTutor = data.shopFirstTutor;
            shopSecondTutor = data.shopSecondTutor;
            shopThirdTutor = data.shopThirdTutor;
            newModsTutor = data.newModsTutor;
            gotoNextModsTutor = data.gotoNextModsTutor;
            swipeTutor = data.swipeTutor;
            firstSwipeKnife = data.firstSwipeKnife;
            lastEndlessThrustedPlatformName = data.lastEndlessThrustedPlatformName;
            genCountEndless = data.genCountEndless;
            endlessThrustCountFromGoldenBag = data.endlessThrustCountFromGoldenBag;
            // Implicit conversion into JsonNullableFloat; no cast is needed.
            prevPosEndless = data.prevPosEndless;
            activePoolEndlessPos = data.activePoolEndlessPos;
            activePoolEndlessName = data.activePoolEndlessName;
            endlessGoldenBagPlatformsName = data.endlessGoldenBagPlatformsName;
            language = data.language;
        }

        /// <summary>
        /// Builds the PlayerData held by <paramref name="json"/>; lists absent from old saves come back empty.
        /// </summary>
        public PlayerData GetPlayerData(JsonPlayerData json)
        {
            // Reads only from json, never from this instance, so it can be called on any
            // JsonPlayerData, including a fresh empty one.
            var data = new PlayerData();
            data.lastGachaSpinDate = json.lastGachaSpinDate;
            data.lastBeesFalling = json.lastBeesFalling;
            // GoldenShopControl stores and compares this one in local time.
            data.lastShopGetCoins = ((DateTime)json.lastShopGetCoins).ToLocalTime();
            data.lastNewSale = json.lastNewSale;
            data.lastEndlessNewRecordShare = json.lastEndlessNewRecordShare;
            data.gachaOpenCount = json.gachaOpenCount;
            data.gachaWeaponsCount = json.gachaWeaponsCount;
            data.coins = json.coins;
            data.purchasedCoins = json.purchasedCoins;
            data.treesMaxHeight = json.treesMaxHeight;
            data.treesFlagHeight = json.treesFlagHeight;
            data.endlessTotalObjects = json.endlessTotalObjects;
            data.meditationMaxThrust = json.meditationMaxThrust;
            data.targetMaxCombo = json.targetMaxCombo;
            // A list absent from an old save is null here, and ?? supplies a fresh empty list; a
            // list that is present is shared with json, not copied.
            data.basicWeapons = json.basicWeapons ?? new List<int>();
            data.allWeapons = json.allWeapons ?? new List<int>();
            data.throws = json.throws;
            data.meditationThrows = json.meditationThrows;
            data.treesThrows = json.treesThrows;
            data.endleesThrows = json.endleesThrows;
            data.targetThrows = json.targetThrows;
            data.rowThrows = json.rowThrows;
            data.gameVisit = json.gameVisit;
            // The same rule covers every list below, so a save missing weaponStates yields Count 0
            // instead of a null.
            data.weaponStates = json.weaponStates ?? new List<ItemState>();
            data.weaponsNovelty = json.weaponsNovelty ?? new List<bool>();
            data.weaponsSale = json.weaponsSale ?? new List<bool>();
            data.weaponsAdsPrice = json.weaponsAdsPrice ?? new List<float>();
            data.achivmentStates = json.achivmentStates ?? new List<AchivmentState>();
            data.noAds = json.noAds;
            data.starterPack = json.starterPack;
            data.weaponsPack1 = json.weaponsPack1;
            data.weaponsPack2 = json.weaponsPack2;
            data.weaponsPack3 = json.weaponsPack3;
            data.weaponsPack4 = json.weaponsPack4;
            data.weaponsPack5 = json.weaponsPack5;
            data.weaponsPack6 = json.weaponsPack6;
            data.mediationTutor = json.mediationTutor;
            data.endlessTutor = json.endlessTutor;
            data.treesTutor = json.treesTutor;
            data.targetTutor = json.targetTutor;
            data.buyNewKnifeTutor = json.buyNewKnifeTutor;
            data.collectComboTutor = json.collectComboTutor;
            data.nextTapTutor = json.nextTapTutor;
            data.fullTutor = json.fullTutor;
            data.shopFirstTutor = json.shopFirstTutor;
            data.shopSecondTutor = json.shopSecondTutor;
            data.shopThirdTutor = json.shopThirdTutor;
            data.newModsTutor = json.newModsTutor;
            data.gotoNextModsTutor = json.gotoNextModsTutor;
            data.swipeTutor = json.swipeTutor;
            data.firstSwipeKnife = json.firstSwipeKnife;
            // Strings follow the same rule: a save without this key gives an empty string, not
            // null.
            data.lastEndlessThrustedPlatformName = json.lastEndlessThrustedPlatformName ?? string.Empty;
            data.genCountEndless = json.genCountEndless;
            data.endlessThrustCountFromGoldenBag = json.endlessThrustCountFromGoldenBag;
            data.prevPosEndless = json.prevPosEndless;
            data.activePoolEndlessPos = json.activePoolEndlessPos ?? new List<SerializableVector3>();
            data.activePoolEndlessName = json.activePoolEndlessName ?? new List<string>();
            data.endlessGoldenBagPlatformsName = json.endlessGoldenBagPlatformsName ?? new List<string>();
            data.language = json.language ?? string.Empty;
            // Any PlayerData field not set above keeps the value new PlayerData() gave it.
            return data;
        }
    }
}
