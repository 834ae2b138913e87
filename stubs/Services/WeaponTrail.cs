// Stand-in for the weapon trail renderer effect (WeaponTrail): keeps whether the trail is emitting.
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    public bool emitting;

    public void Init()
    {
        emitting = false;
    }

    public void Activate()
    {
        emitting = true;
    }

    public void Deactivate()
    {
        emitting = false;
    }

    public void StopSmoothly(float fadeTime)
    {
        emitting = false;
    }
}
