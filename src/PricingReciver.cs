using UnityEngine;

/// <summary>
/// Forwards a pricing event from a scene object to the game manager.
/// </summary>
public class PricingReciver : MonoBehaviour
{
    GameManager gm;

    void Awake()
    {
        gm = FindObjectOfType<GameManager>();
    }

    public void GetPricing()
    {
        gm.SetPricing();
    }
}
