/*
 * Serializable player-data groups with their starting values: settings flags, purchased packs,
 * promo codes, reward-video timing and daily-prize progress. A new instance starts with sound,
 * music, drag and smile on and every pack flag false.
 */
using System;
using System.Collections.Generic;

public class PlayerDataClasses
{

}

[System.Serializable]
public class PlayerDataU1
{
    public bool sound;
    public bool music;
    public bool drag;
    public bool smile;

    public bool weaponsPack7;
    public bool weaponsPack10;
    public bool weaponsPack11;
    public bool weaponsPack12;

    public bool coinsPack1;
    public PlayerDataU1()
    {
        sound = true;
        music = true;
        drag = true;
        smile = true;

        weaponsPack7 = false;
        weaponsPack10 = false;
        weaponsPack11 = false;
        weaponsPack12 = false;

        coinsPack1 = false;
    }
}

[System.Serializable]
public class PlayerDataU2
{
    public List<string> promocodes;
    public JsonDateTime lastRewardVideoWatching;
    public int nextRewardVideoWatchingMinutes;
    public int rewardVideoWatchingCount;

    public PlayerDataU2()
    {
        promocodes = new List<string>();
        // A DateTime is assigned to a JsonDateTime field, which needs a conversion that the
        // JsonDateTime type defines. The default is a fixed past moment.
        lastRewardVideoWatching = new DateTime(2000, 1, 1);
        // Starts at 60 minutes, and the watch count starts at 0.
        nextRewardVideoWatchingMinutes = 60;
        rewardVideoWatchingCount = 0;
    }
}

[System.Serializable]
public class PlayerDataU3
{
    public bool weaponsPack8;

    public bool skipSocialAuthenticate;
    public bool allowUpload;

    public PlayerDataU3()
    {
        weaponsPack8 = false;

        skipSocialAuthenticate = false;
        allowUpload = false;
    }
}

[System.Serializable]
public class PlayerDataU4
{
    /// <summary>
    /// Daily prize progress starts at day 0, with the last-day field set to a fixed past moment.
    /// </summary>
    public int dailyPrizeDay;
    public JsonDateTime dailyPrizeLastDay;
    public bool weaponsPack9;

    public PlayerDataU4()
    {
        dailyPrizeDay = 0;
        dailyPrizeLastDay = new DateTime(2000, 1, 1);
        weaponsPack9 = false;
    }
}
