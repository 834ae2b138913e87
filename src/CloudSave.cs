using System;
using System.Linq;

/// <summary>
/// The part of the save that is kept in the cloud: coins, records, gacha counts, weapons and achievements.
/// Enums are stored as ints so the file does not depend on the enum types.
/// </summary>
[Serializable]
public class CloudSave
{
    public int coins;
    public float treesMaxHeight;
    public float treesFlagHeight;
    public int endlessTotalObjects;
    public int meditationMaxThrust;
    public int targetMaxCombo;
    public int gachaOpenCount;
    public int gachaWeaponsCount;
    public int dailyPrizeDay;

    public int[] basicWeapons;
    public int[] allWeapons;
    public int[] weaponStates;
    public float[] weaponsAdsPrice;
    public int[] achivmentStates;

    public CloudSave()
    {
        basicWeapons = new int[0];
        allWeapons = new int[0];
        weaponStates = new int[0];
        weaponsAdsPrice = new float[0];
        achivmentStates = new int[0];
    }

    public CloudSave(PlayerData playerData, PlayerDataU4 playerDataU4)
    {
        coins = playerData.coins;
        treesMaxHeight = playerData.treesMaxHeight;
        treesFlagHeight = playerData.treesFlagHeight;
        endlessTotalObjects = playerData.endlessTotalObjects;
        meditationMaxThrust = playerData.meditationMaxThrust;
        targetMaxCombo = playerData.targetMaxCombo;
        gachaOpenCount = playerData.gachaOpenCount;
        gachaWeaponsCount = playerData.gachaWeaponsCount;
        dailyPrizeDay = playerDataU4.dailyPrizeDay;

        basicWeapons = playerData.basicWeapons.ToArray();
        allWeapons = playerData.allWeapons.ToArray();
        weaponStates = playerData.weaponStates.Select(s => (int)s).ToArray();
        weaponsAdsPrice = playerData.weaponsAdsPrice.ToArray();
        achivmentStates = playerData.achivmentStates.Select(s => (int)s).ToArray();
    }
}
