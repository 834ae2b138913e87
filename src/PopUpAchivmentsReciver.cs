/*
 * Forwards Send to the inspector-assigned AchivmentsManager's NextReward.
 */
using UnityEngine;

public class PopUpAchivmentsReciver : MonoBehaviour
{
    [SerializeField]
    private AchivmentsManager manager;

    public void Send()
    {
        manager.NextReward();
    }
}
