// Stand-in for the leaderboard service (SocialHelper): keeps each mode's best reported score and prints the board.
using System.Collections.Generic;
using UnityEngine;

public class SocialHelper
{
    public static SocialHelper Instance = new SocialHelper();

    /// <summary>Best score reported per mode.</summary>
    public static Dictionary<GameMode, int> Best = new Dictionary<GameMode, int>();

    public void ReportScore(int score, GameMode mode)
    {
        int best;
        if (!Best.TryGetValue(mode, out best) || score > best)
        {
            Best[mode] = score;
        }
        Debug.Log("Leaderboard report " + mode + " " + score);
    }

    public void ShowLeaderBoard()
    {
        Debug.Log("Leaderboard:");
        foreach (KeyValuePair<GameMode, int> entry in Best)
        {
            Debug.Log("Leaderboard " + entry.Key + " " + entry.Value);
        }
    }
}
