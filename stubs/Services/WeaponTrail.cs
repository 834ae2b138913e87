// Stand-in for the weapon trail renderer effect (WeaponTrail): its calls do nothing.
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    public void Init()
    {
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public void StopSmoothly(float fadeTime)
    {
    }
}
