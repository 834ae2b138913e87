/*
 * Runs a shop panel that shows store prices, which weapon packs and coin packs are owned, a coin
 * reward for watching a video whose size grows with the time since the last claim, and the popups
 * that confirm each result. Awake caches the scene's managers, and Init (which uses them) fills
 * the price labels, computes the reward and enables the video button only when a rewarded video is
 * loaded. Purchase buttons only pass requests to the IAP manager. The public Set* methods apply a
 * purchase: they grant weapons or coins, set the ownership flag in player data, refresh the shop
 * and open a popup. Each popup's Ok button clears the fade and triggers the popup's "exit"
 * animation.
 */
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class GoldenShopControl : MonoBehaviour
{
    [SerializeField]
    Text noAds;
    [SerializeField]
    Text coins1;
    [SerializeField]
    Text coins2;
    [SerializeField]
    Text coins3;
    [SerializeField]
    Text coins4;
    /// <summary>
    /// Price labels filled by GetLocalizedPrice: pack1 to pack12 pair with WeaponsPack1 to
    /// WeaponsPack12, and coinsPack1 pairs with Coins1.
    /// </summary>
    [SerializeField]
    Text pack1;
    [SerializeField]
    Text pack2;
    [SerializeField]
    Text pack3;
    [SerializeField]
    Text pack4;
    [SerializeField]
    Text pack5;
    [SerializeField]
    Text pack6;
    [SerializeField]
    Text pack7;
    [SerializeField]
    Text pack8;
    [SerializeField]
    Text pack9;
    [SerializeField]
    Text pack10;
    [SerializeField]
    Text coinsPack1;
    [SerializeField]
    Text pack11;
    [SerializeField]
    Text pack12;
    [SerializeField]
    GameObject popupEarnedGold;
    [SerializeField]
    GameObject popupBuyGold;
    [SerializeField]
    GameObject popupComplete;

    /// <summary>
    /// Buy buttons are shown while a pack is not owned. InitPacksButtons keeps each one the exact
    /// opposite of its Okay marker below.
    /// </summary>
    [SerializeField]
    GameObject weaponsPack1Button;
    [SerializeField]
    GameObject weaponsPack2Button;
    [SerializeField]
    GameObject weaponsPack3Button;
    [SerializeField]
    GameObject weaponsPack4Button;
    [SerializeField]
    GameObject weaponsPack5Button;
    [SerializeField]
    GameObject weaponsPack6Button;
    [SerializeField]
    GameObject weaponsPack7Button;
    [SerializeField]
    GameObject weaponsPack8Button;
    [SerializeField]
    GameObject weaponsPack9Button;
    [SerializeField]
    GameObject weaponsPack10Button;
    [SerializeField]
    GameObject coinsPack1Button;
    [SerializeField]
    GameObject weaponsPack11Button;
    [SerializeField]
    GameObject weaponsPack12Button;

    [SerializeField]
    GameObject weaponsPack1Okay;
    [SerializeField]
    GameObject weaponsPack2Okay;
    [SerializeField]
    GameObject weaponsPack3Okay;
    [SerializeField]
    GameObject weaponsPack4Okay;
    [SerializeField]
    GameObject weaponsPack5Okay;
    [SerializeField]
    GameObject weaponsPack6Okay;
    [SerializeField]
    GameObject weaponsPack7Okay;
    [SerializeField]
    GameObject weaponsPack8Okay;
    [SerializeField]
    GameObject weaponsPack9Okay;
    [SerializeField]
    GameObject weaponsPack10Okay;
    [SerializeField]
    GameObject coinsPack1Okay;
    [SerializeField]
    GameObject weaponsPack11Okay;
    [SerializeField]
    GameObject weaponsPack12Okay;

    /// <summary>
    /// Popup texts showing the granted amount followed by the localized "p_coins" word.
    /// </summary>
    [SerializeField]
    Text earnedGold;
    [SerializeField]
    Text buyGold;


    /// <summary>
    /// Shows coinsReward, which CalcCoinsReward rewrites whenever it runs.
    /// </summary>
    [SerializeField]
    Text coinsRewardText;
    [SerializeField]
    Button buttonGetCoins;

    /// <summary>
    /// Cached in Awake. FindObjectOfType returns null when no active object of that type exists,
    /// and every method here then fails on use, except that FinishSetWeaponsPack retries the
    /// shopManager lookup.
    /// </summary>
    GameManager gameManager;
    IAPManager iapManager;
    ShopManager shopManager;
    GuiManager guiManager;

    /// <summary>
    /// Current video reward. Its value is always one of 100, 200, 500 or 999.
    /// </summary>
    int coinsReward;

    /// <summary>
    /// Runs once when the object first becomes active, so the references are ready before any
    /// button handler or Init call.
    /// </summary>
    void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        iapManager = FindObjectOfType<IAPManager>();
        shopManager = FindObjectOfType<ShopManager>();
        guiManager = FindObjectOfType<GuiManager>();
    }

    /// <summary>
    /// Must run after Awake. It refreshes prices and the reward label each time the panel is
    /// initialised.
    /// </summary>
    public void Init()
    {
        GetLocalizedPrice();
        CalcCoinsReward();

        // A video that is not loaded leaves the button disabled. It is enabled again only by a
        // later Init or by a direct SetButtonGetCoinsInteractable call.
        if (gameManager.IsRewardedVideoLoaded())
        {
            SetButtonGetCoinsInteractable();
        }
        else
        {
            SetButtonGetCoinsInteractable(false);
        }
    }

    void GetLocalizedPrice()
    {
        pack1.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack1, true);
        pack2.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack2, true);
        pack3.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack3, true);
        pack4.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack4, true);
        pack5.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack5, true);
        pack6.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack6, true);
        pack7.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack7, true);
        pack8.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack8, true);
        pack9.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack9, true);
        pack10.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack10, true);
        pack11.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack11, true);
        pack12.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack12, true);
        coinsPack1.text = iapManager.GetLocalizedPrice(Purchase.Coins1, true);
    }

    void InitShop(bool isOnSelected)
    {
        shopManager.InitShop(isOnSelected);
    }

    /// <summary>
    /// The ownership flags are spread across several player data objects: packs 1 to 6 in
    /// playerData, packs 7, 10, 11, 12 and the coins pack in playerDataU1, pack 8 in playerDataU3
    /// and pack 9 in playerDataU4. The SetWeaponsPack methods write to the same objects, so the two
    /// places must stay in step.
    /// </summary>
    public void InitPacksButtons()
    {
        weaponsPack1Button.SetActive(!gameManager.playerData.weaponsPack1);
        weaponsPack1Okay.SetActive(gameManager.playerData.weaponsPack1);
        weaponsPack2Button.SetActive(!gameManager.playerData.weaponsPack2);
        weaponsPack2Okay.SetActive(gameManager.playerData.weaponsPack2);
        weaponsPack3Button.SetActive(!gameManager.playerData.weaponsPack3);
        weaponsPack3Okay.SetActive(gameManager.playerData.weaponsPack3);
        weaponsPack4Button.SetActive(!gameManager.playerData.weaponsPack4);
        weaponsPack4Okay.SetActive(gameManager.playerData.weaponsPack4);
        weaponsPack5Button.SetActive(!gameManager.playerData.weaponsPack5);
        weaponsPack5Okay.SetActive(gameManager.playerData.weaponsPack5);
        weaponsPack6Button.SetActive(!gameManager.playerData.weaponsPack6);
        weaponsPack6Okay.SetActive(gameManager.playerData.weaponsPack6);
        weaponsPack7Button.SetActive(!gameManager.playerDataU1.weaponsPack7);
        weaponsPack7Okay.SetActive(gameManager.playerDataU1.weaponsPack7);
        weaponsPack8Button.SetActive(!gameManager.playerDataU3.weaponsPack8);
        weaponsPack8Okay.SetActive(gameManager.playerDataU3.weaponsPack8);
        weaponsPack9Button.SetActive(!gameManager.playerDataU4.weaponsPack9);
        weaponsPack9Okay.SetActive(gameManager.playerDataU4.weaponsPack9);
        weaponsPack10Button.SetActive(!gameManager.playerDataU1.weaponsPack10);
        weaponsPack10Okay.SetActive(gameManager.playerDataU1.weaponsPack10);
        weaponsPack11Button.SetActive(!gameManager.playerDataU1.weaponsPack11);
        weaponsPack11Okay.SetActive(gameManager.playerDataU1.weaponsPack11);
        weaponsPack12Button.SetActive(!gameManager.playerDataU1.weaponsPack12);
        weaponsPack12Okay.SetActive(gameManager.playerDataU1.weaponsPack12);

        coinsPack1Button.SetActive(!gameManager.playerDataU1.coinsPack1);
        coinsPack1Okay.SetActive(gameManager.playerDataU1.coinsPack1);
    }

    /// <summary>
    /// When CheckVideoLimit returns false, it shows the cooldown and returns before the tap sound
    /// or the video. Otherwise it disables the button so the video can't be started twice.
    /// GetCoinsReward is passed as the completion callback.
    /// </summary>
    public void GetCoinsButton()
    {
        if (!gameManager.CheckVideoLimit())
        {
            guiManager.SetWatchingVideoCD();
            return;
        }

        SoundManager.Play("guiTap");
        gameManager.ShowRewardedVideo(() => GetCoinsReward(), "CoinsVideo");

        SetButtonGetCoinsInteractable(false);
    }

    /// <summary>
    /// A call with no argument enables the button.
    /// </summary>
    public void SetButtonGetCoinsInteractable(bool value = true)
    {
        buttonGetCoins.interactable = value;
    }

    /// <summary>
    /// The analytics event follows the purchase request directly, and this method does not check
    /// the purchase result.
    /// </summary>
    public void ButtonNoAds()
    {
        SoundManager.Play("guiTap");
        iapManager.PurchaseNoAds();
        Singleton<AnalyticsManager>.Instance.NoAdsEvent();
    }

    /// <summary>
    /// The index is passed to the IAP manager unchanged.
    /// </summary>
    public void ButtonGetCoinsPack(int index)
    {
        SoundManager.Play("guiTap");
        iapManager.PurchaseCoins(index);
    }

    /// <summary>
    /// FadeScreen(false) undoes the FadeScreen() call made when the popup opened.
    /// </summary>
    public void ButtonEarnedGoldOk()
    {
        SoundManager.Play("guiTap");
        guiManager.FadeScreen(false);
        popupEarnedGold.GetComponent<Animator>().SetTrigger("exit");
    }

    public void ButtonBuyGoldOk()
    {
        SoundManager.Play("guiTap");
        guiManager.FadeScreen(false);
        popupBuyGold.GetComponent<Animator>().SetTrigger("exit");
    }
    
    public void ButtonBuyComplete()
    {
        SoundManager.Play("guiTap");
        guiManager.FadeScreen(false);
        popupComplete.GetComponent<Animator>().SetTrigger("exit");
    }

    #region Get Coins
    /// <summary>
    /// Tiers are checked from the longest gap down, and each bound is strict. Example: 45 minutes
    /// gives TotalHours 0.75, which is not over 12, and TotalMinutes 45, which is over 30, so the
    /// reward is 500. Exactly 30 minutes gives 200, and 5 minutes or less gives 100. A
    /// lastShopGetCoins later than the current local time gives a negative difference and so 100.
    /// </summary>
    void CalcCoinsReward()
    {
        var timeDiff = System.DateTime.Now - gameManager.playerData.lastShopGetCoins;

        coinsReward = 100;
        if (timeDiff.TotalHours > 12)
        {
            coinsReward = 999;
        }
        else if (timeDiff.TotalMinutes > 30)
        {
            coinsReward = 500;
        }
        else if (timeDiff.TotalMinutes > 5)
        {
            coinsReward = 200;
        }
        coinsRewardText.text = string.Format("{0}", coinsReward);
    }

    /// <summary>
    /// Recalculates first, so time spent watching the video counts toward the tier. The popup text
    /// uses that amount. The timestamp is stamped after the grant, and the final CalcCoinsReward
    /// resets the label to the post-claim value, normally 100. Moving that last call before the
    /// text line would show the reset amount instead of the one granted.
    /// </summary>
    public void GetCoinsReward()
    {
        CalcCoinsReward();
        gameManager.SetMoney(coinsReward);
        gameManager.playerData.lastShopGetCoins = System.DateTime.Now;
        InitShop(true);

        earnedGold.text = string.Format("{0} {1}", coinsReward, Singleton<LocalizationManager>.Instance.GetTextByKey("p_coins"));
        guiManager.FadeScreen();
        popupEarnedGold.SetActive(true);
        CalcCoinsReward();
    }
    #endregion

    #region Iap On Success
    /// <summary>
    /// The amount passed to SetPurchasedCoins is also the amount shown in the popup, so the two
    /// literals must match.
    /// </summary>
    public void SetCoins1()
    {
        gameManager.SetPurchasedCoins(50000);
        FinishSetCoins(50000);
    }

    /// <summary>
    /// Refreshes the shop before the popup so that the shop reflects the new balance.
    /// </summary>
    void FinishSetCoins(int coins)
    {
        InitShop(true);
        SetPopupBuyGold(coins);
    }

    void SetPopupBuyGold(int coins)
    {
        buyGold.text = string.Format("{0} {1}", coins, Singleton<LocalizationManager>.Instance.GetTextByKey("p_coins"));
        guiManager.FadeScreen();
        popupBuyGold.SetActive(true);
    }

    /// <summary>
    /// The pack index is passed to the IAP manager unchanged.
    /// </summary>
    public void ButtonGetWeaponsPack(int index)
    {
        SoundManager.Play("guiTap");
        iapManager.PurchaseWeaponsPack(index);
    }

    /// <summary>
    /// The item indexes go unchanged to ShopManager.GetWeaponsPack. A needMessage of false skips
    /// the completion popup. The ownership flag is set after FinishSetWeaponsPack, so the
    /// InitShop(true) call inside it runs while the flag is still false. The same pattern repeats
    /// in SetWeaponsPack2 to SetWeaponsPack12 with their own index lists and flag objects.
    /// </summary>
    public void SetWeaponsPack1(bool needMessage = true)
    {
        int[] indexes = new int[] { 5, 12, 1, 4, 24, 8 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerData.weaponsPack1 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(1);
    }

    public void SetWeaponsPack2(bool needMessage = true)
    {
        int[] indexes = new int[] { 19, 21, 23, 13, 16, 20, 14, 22, 18, 15, 17 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerData.weaponsPack2 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(2);
    }

    public void SetWeaponsPack3(bool needMessage = true)
    {
        int[] indexes = new int[] { 26, 29, 10, 27 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerData.weaponsPack3 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(3);
    }

    public void SetWeaponsPack4(bool needMessage = true)
    {
        int[] indexes = new int[] { 32, 9, 6, 30, 2 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerData.weaponsPack4 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(4);
    }

    public void SetWeaponsPack5(bool needMessage = true)
    {
        int[] indexes = new int[] { 33, 34, 28, 31, 11, 7, 35 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerData.weaponsPack5 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(5);
    }

    public void SetWeaponsPack6(bool needMessage = true)
    {
        int[] indexes = new int[] { 25, 36, 37, 38 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerData.weaponsPack6 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(6);
    }

    public void SetWeaponsPack7(bool needMessage = true)
    {
        int[] indexes = new int[] { 39, 40, 41, 42 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerDataU1.weaponsPack7 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(7);
    }

    public void SetWeaponsPack8(bool needMessage = true)
    {
        int[] indexes = new int[] { 43, 44, 45, 46, 47 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerDataU3.weaponsPack8 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(8);
    }

    public void SetWeaponsPack9(bool needMessage = true)
    {
        int[] indexes = new int[] { 51, 52, 53, 54, 55, 56, 57, 58, 59 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerDataU4.weaponsPack9 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(9);
    }

    public void SetWeaponsPack10(bool needMessage = true)
    {
        int[] indexes = new int[] { 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerDataU1.weaponsPack10 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(10);
    }

    public void SetWeaponsPack11(bool needMessage = true)
    {
        int[] indexes = new int[] { 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerDataU1.weaponsPack11 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(11);
    }

    public void SetWeaponsPack12(bool needMessage = true)
    {
        int[] indexes = new int[] { 90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101 };
        FinishSetWeaponsPack(indexes, needMessage);
        gameManager.playerDataU1.weaponsPack12 = true;
        Singleton<FirebaseAnalyticsControl>.Instance.WeaponPackEvent(12);
    }

    /// <summary>
    /// Looks shopManager up again when it is null, for example if this runs before Awake has cached
    /// it. InitShop then uses the same field. The popup appears only when needMessage is true and
    /// playerData.swipeTutor is false.
    /// </summary>
    void FinishSetWeaponsPack(int[] indexes, bool needMessage)
    {
        if (shopManager == null)
        {
            shopManager = FindObjectOfType<ShopManager>();
        }
        shopManager.GetWeaponsPack(indexes);
        InitShop(true);
        
        if (needMessage && !gameManager.playerData.swipeTutor)
        {
            SetPopupBuyComplete();
        }
    }

    /// <summary>
    /// The popup opened here is closed by ButtonBuyComplete.
    /// </summary>
    void SetPopupBuyComplete()
    {
        guiManager.FadeScreen();
        popupComplete.SetActive(true);
    }
    #endregion
}
