/*
 * Forwards a call to GameManager.SetPoints, found once in Awake.
 */
using UnityEngine;

public class PointsReciever : MonoBehaviour
{
    GameManager gm;

    void Awake()
    {
        gm = FindObjectOfType<GameManager>();
    }

    public void GetPoints()
    {
        gm.SetPoints();
    }
}
