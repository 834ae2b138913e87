/*
 * Holds the shop's item list as a ScriptableObject asset and answers lookups on it by index,
 * toggle, selection state, purchase id and sale flag. Each lookup scans the whole array and
 * returns the first match or null, so duplicates past the first are never returned. Reset puts
 * every item back to a start state with the first item selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

/// <summary>
/// One shop entry: price data and sprites are edited in the inspector, while UI references and
/// counters are hidden from it and filled at runtime.
/// </summary>
[Serializable]
public class ShopItem
{

    public string name;
    [HideInInspector]
    public Toggle toggle;
    [HideInInspector]
    public Image stateImage;
    [HideInInspector]
    public Text priceText;
    public float price;
    public PriceType priceType;
    public Sprite imageOpened;
    /// <summary>
    /// NonSerialized keeps isNew and state out of the asset's data, so they start at their
    /// initializers when loaded.
    /// </summary>
    [NonSerialized]
    public bool isNew = false;
    [HideInInspector]
    public Image isNewImage;
    [HideInInspector]
    public Image isVideoCostImage;
    [HideInInspector]
    public Image isUSDCostImage;
    [HideInInspector]
    public Image saleImage;
    public Weight weight;
    public CoinsRatio coinsRatio;
    [HideInInspector]
    public bool isNowSale;
    [HideInInspector]
    public Text numberText;
    [HideInInspector]
    public int number = 0;
    public Sprite logo;
    public string site;
    public bool locked = false;
    public bool dailyGift = false;
    [NonSerialized]
    public ItemState state = ItemState.Closed;
    public Purchase purchaseId = Purchase.None;
}

[CreateAssetMenu(fileName = "ShopItems", menuName = "Shop/ShopItems")]
public class ShopItems : ScriptableObject
{
    [SerializeField]
    ShopItem[] list;
    public Color32 availableColor;
    public Color32 nonAvailableColor;
    public Color32 availableColorAds;
    public Color32 availableColorUSD;
    public Color32 saleColor;
    public Color32 bgCloseColor;
    public Color32 bgOpenColor;

    public ShopItem this[int index]
    {
        get
        {
            return list[index];
        }
        set
        {
            list[index] = value;
        }
    }

    public int Length
    {
        get
        {
            return list.Length;
        }
    }

    public ShopItem GetShopItem(Toggle toggle)
    {
        // Compares Toggle references, so only the exact toggle instance assigned to an item
        // matches.
        return list.Where(x => x.toggle == toggle).FirstOrDefault();
    }

    public ShopItem GetSelected()
    {
        return list.Where(x => x.state == ItemState.Selected).FirstOrDefault();
    }

    public ShopItem GetByPurchaseId(Purchase id)
    {
        return list.Where(x => x.purchaseId == id).FirstOrDefault();
    }

    public ShopItem GetNowSale()
    {
        return list.Where(x => x.isNowSale == true).FirstOrDefault();
    }

    public ShopItem[] GetClosedInGame()
    {
        // Candidates must be closed, priced in game, not locked and not a daily gift; items
        // failing any test are left out.
        return list.Where(x => x.state == ItemState.Closed && x.priceType == PriceType.InGame && !x.locked && !x.dailyGift).ToArray();
    }

    public int GetAllVideoCostWeaponsCount()
    {
        // Counts items priced by Ads, whatever their state.
        return list.Where(x => x.priceType == PriceType.Ads).ToArray().Length;
    }

    /// <summary>
    /// With three items the states become Selected, Closed, Closed, so GetSelected then returns the
    /// first item; an empty list is left unchanged.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < list.Length; i++)
        {
            if (i == 0)
            {
                list[i].state = ItemState.Selected;
            }
            else
            {
                list[i].state = ItemState.Closed;
            }
        }
    }
}
