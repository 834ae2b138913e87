using UnityEngine;
using Scripts.Utilities;

/// <summary>
/// The 3D view of the weapon chosen in the weapons shop. A weapon not yet available is shown
/// closed (with the lock), the weapon in use with the selected mark.
/// </summary>
public class WeaponPreview3D : Singleton<WeaponPreview3D>
{
    [SerializeField]
    private GameObject preview;
    /// <summary>
    /// One child per weapon, in shop order.
    /// </summary>
    [SerializeField]
    private Transform weapons;
    [SerializeField]
    private GameObject closedMark;
    [SerializeField]
    private GameObject selectedMark;

    private int curIndex = -1;

    public void Enable()
    {
        preview.SetActive(true);
    }

    public void Disable()
    {
        preview.SetActive(false);
    }

    public void SetWeapon(int index, ItemState shownAs, ItemState state)
    {
        if (curIndex >= 0 && curIndex < weapons.childCount)
        {
            weapons.GetChild(curIndex).gameObject.SetActive(false);
        }
        curIndex = index;
        if (index >= 0 && index < weapons.childCount)
        {
            weapons.GetChild(index).gameObject.SetActive(true);
        }
        closedMark.SetActive(shownAs == ItemState.Closed);
        selectedMark.SetActive(state == ItemState.Selected);
    }
}
