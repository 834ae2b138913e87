/*
 * A plain data holder with no methods, whose fields are all public so the serializers can read and
 * write them. Until a save is loaded or code fills them, every field keeps its type default: zero,
 * false, DateTime.MinValue, or null for the strings, lists and the nullable float.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;

/// <summary>
/// The main save (save1): progress, records, weapons, tutorials and the endless layout.
/// Stored as JSON through JsonPlayerData, or with BinaryFormatter as the fallback file.
/// </summary>
[Serializable]
public class PlayerData
{
    /// <summary>
    /// A date never set reads as DateTime.MinValue, which is earlier than any real date.
    /// </summary>
    public DateTime lastGachaSpinDate;
    public DateTime lastBeesFalling;
    public DateTime lastShopGetCoins;
    public DateTime lastNewSale;
    public DateTime lastEndlessNewRecordShare;

    public int gachaOpenCount;
    public int gachaWeaponsCount;

    public int coins;
    public int purchasedCoins;

    public float treesMaxHeight;
    public float treesFlagHeight;

    public int endlessTotalObjects;
    public int meditationMaxThrust;

    public int targetMaxCombo;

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
    /// These four weapon lists are independent, so any code that reads them by one weapon index
    /// must keep them the same length.
    /// </summary>
    public List<ItemState> weaponStates;
    public List<bool> weaponsNovelty;
    public List<bool> weaponsSale;
    public List<float> weaponsAdsPrice;

    public List<AchivmentState> achivmentStates;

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

    public string lastEndlessThrustedPlatformName;
    public int genCountEndless;
    public int endlessThrustCountFromGoldenBag;
    /// <summary>
    /// Nullable, so null is a state apart from 0, and Json.NET writes it as null.
    /// </summary>
    public float? prevPosEndless;

    /// <summary>
    /// UnityEngine.Vector3 is not marked [Serializable] for BinaryFormatter, hence this type, and
    /// nothing here keeps this list in step with activePoolEndlessName.
    /// </summary>
    public List<SerializableVector3> activePoolEndlessPos;
    public List<string> activePoolEndlessName;
    public List<string> endlessGoldenBagPlatformsName;

    public string language;
}
