/*
 * Connects the game's shop to Unity IAP, the store purchasing library. Awake registers every
 * product ID with the store and starts initialization, and OnInitialized later supplies the
 * controller that all purchase and price calls need. The Purchase* and RestoreIAP methods only
 * start store transactions. The results arrive in ProcessPurchase, which matches the product ID
 * and unlocks the item through GameManager, ShopManager or GoldenShopControl, then sends an
 * analytics event. A set of per-category flags blocks repeated taps while a transaction is
 * pending, and the initialized flag blocks every store call until setup has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Implements IStoreListener, so Unity IAP calls this component back for initialization results,
/// purchase deliveries and purchase failures.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Both stay null until OnInitialized runs, so every method that uses them first checks
    /// initialized.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Store product IDs, compared ordinally with definition.id, so they must match the store
    /// listing exactly; finalWeaponProductId is the ID for Purchase.FantasyWeapon.
    /// </summary>
    private const string finalWeaponProductId = "com.examplestudio.flippyknife.finalweapon";
    private const string darkWeaponProductId = "com.examplestudio.flippyknife.darkweapon";
    private const string americanKnifeProductId = "com.examplestudio.flippyknife.americanknife";
    private const string rocketKnifeProductId = "com.examplestudio.flippyknife.rocketknife";
    private const string glassKnifeProductId = "com.examplestudio.flippyknife.glassknife";
    private const string destinyKnifeProductId = "com.examplestudio.flippyknife.destinyknife";
    private const string weaponsPack1ProductId = "com.examplestudio.flippyknife.weaponspack1";
    private const string weaponsPack2ProductId = "com.examplestudio.flippyknife.weaponspack2";
    private const string weaponsPack3ProductId = "com.examplestudio.flippyknife.weaponspack3";
    private const string weaponsPack4ProductId = "com.examplestudio.flippyknife.weaponspack4";
    private const string weaponsPack5ProductId = "com.examplestudio.flippyknife.weaponspack5";
    private const string weaponsPack6ProductId = "com.examplestudio.flippyknife.weaponspack6";
    private const string weaponsPack7ProductId = "com.examplestudio.flippyknife.weaponspack7";
    private const string weaponsPack8ProductId = "com.examplestudio.flippyknife.weaponspack8";
    private const string weaponsPack9ProductId = "com.examplestudio.flippyknife.weaponspack9";
    private const string weaponsPack10ProductId = "com.examplestudio.flippyknife.weaponspack10";
    private const string weaponsPack11ProductId = "com.examplestudio.flippyknife.weaponspack11";
    private const string weaponsPack12ProductId = "com.examplestudio.flippyknife.weaponspack12";
    private const string coinsPack1ProductId = "com.examplestudio.flippyknife.coinspack1";
    private const string noAdsProductId = "com.examplestudio.flippyknife.noads";

    /// <summary>
    /// Scene singletons found once in Awake; each is null if the scene has no such object.
    /// </summary>
    private GameManager gameManager;
    private ShopManager shopManager;
    private GoldenShopControl goldenShopControl;
    private GuiManager guiManager;

    /// <summary>
    /// Each flag marks a transaction of its category as pending, so a second tap is ignored until a
    /// ProcessPurchase branch or OnPurchaseFailed clears it.
    /// </summary>
    private bool purchaseWeaponClicked;
    private bool purchaseNoAdsClicked;
    private bool purchaseCoinsClicked;
    private bool purchaseWeaponsPackClicked;
    private bool restoreClicked;
    /// <summary>
    /// Becomes true only in OnInitialized; until then prices return null and purchase calls do
    /// nothing.
    /// </summary>
    private bool initialized;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        shopManager = FindObjectOfType<ShopManager>();
        guiManager = FindObjectOfType<GuiManager>();
        goldenShopControl = FindObjectOfType<GoldenShopControl>();

        // The store configuration must list every ID that is later bought or priced, since only
        // registered products appear in controller.products.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(noAdsProductId, ProductType.NonConsumable);
        builder.AddProduct(finalWeaponProductId, ProductType.NonConsumable);
        builder.AddProduct(darkWeaponProductId, ProductType.NonConsumable);
        builder.AddProduct(americanKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(rocketKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(glassKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(destinyKnifeProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack1ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack2ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack3ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack4ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack5ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack6ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack7ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack8ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack9ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack10ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack11ProductId, ProductType.NonConsumable);
        builder.AddProduct(weaponsPack12ProductId, ProductType.NonConsumable);
        // The only Consumable product, so the coin pack can be bought again and again, while the
        // NonConsumable items are one-time unlocks.
        builder.AddProduct(coinsPack1ProductId, ProductType.Consumable);
        // Initialization completes asynchronously and ends in either OnInitialized or
        // OnInitializeFailed, never by returning from this call.
        UnityPurchasing.Initialize(this, builder);

        // Starts with no transaction pending, so the first tap in each category goes through.
        purchaseWeaponClicked = false;
        purchaseNoAdsClicked = false;
        purchaseCoinsClicked = false;
        purchaseWeaponsPackClicked = false;
        restoreClicked = false;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Kept for InitiatePurchase, the product list used for prices, and the Apple restore
        // extension.
        this.controller = controller;
        this.extensions = extensions;
        initialized = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        throw new Exception("failed InitializationFailureReason: " + error.ToString());
    }

    /// <summary>
    /// Receives each delivered purchase and compares its ID against every constant in turn. For
    /// example, the weaponspack3 ID calls SetWeaponsPack3(true) and clears
    /// purchaseWeaponsPackClicked. The chosen branch runs before tracking, and the method returns
    /// Complete so the store marks the transaction as finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("ProcessPurchase complete");

        if (string.Equals(e.purchasedProduct.definition.id, noAdsProductId, StringComparison.Ordinal))
        {
            gameManager.StarterPackPurchased();
        }
        else if (string.Equals(e.purchasedProduct.definition.id, finalWeaponProductId, StringComparison.Ordinal))
        {
            // The FantasyWeapon item is bought under finalWeaponProductId; the two names differ,
            // and both map to this same product.
            shopManager.FinishBuyUSD(Purchase.FantasyWeapon);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, darkWeaponProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.DarkWeapon);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, americanKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.AmericanKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, rocketKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.RocketKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, glassKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.GlassKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, destinyKnifeProductId, StringComparison.Ordinal))
        {
            shopManager.FinishBuyUSD(Purchase.DestinyKnife);
            purchaseWeaponClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, coinsPack1ProductId, StringComparison.Ordinal))
        {
            // Coins are granted on each delivery because the product is consumable.
            goldenShopControl.SetCoins1();
            purchaseCoinsClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack1ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack1(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack2ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack2(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack3ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack3(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack4ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack4(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack5ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack5(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack6ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack6(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack7ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack7(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack8ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack8(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack9ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack9(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack10ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack10(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack11ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack11(true);
            purchaseWeaponsPackClicked = false;
        }
        else if (string.Equals(e.purchasedProduct.definition.id, weaponsPack12ProductId, StringComparison.Ordinal))
        {
            goldenShopControl.SetWeaponsPack12(true);
            purchaseWeaponsPackClicked = false;
        }

        gameManager.NoAdsPurchased();

        // Analytics run after the reward is granted and before Complete is returned.
        TrackIAP(e);

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Clears all four purchase flags so the next tap in any category can start a new attempt;
    /// restoreClicked is kept as it is.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        purchaseNoAdsClicked = false;
        purchaseWeaponClicked = false;
        purchaseWeaponsPackClicked = false;
        purchaseCoinsClicked = false;

        throw new Exception("failed OnPurchaseFailed: " + p.ToString());
    }

    /// <summary>
    /// Maps the enum to a product ID, then reads that product's store metadata. With localizedPrice
    /// 0.99 and isoCurrencyCode "USD", this returns "0.99 USD", or just "0.99" when currencyCode is
    /// false.
    /// </summary>
    public string GetLocalizedPrice(Purchase item, bool currencyCode = true)
    {
        var result = string.Empty;
        var itemId = string.Empty;
        // Null means the store is not ready yet. An empty string means the item has no mapping or
        // no matching product.
        if (!initialized) return null;

        switch (item)
        {
            case Purchase.FantasyWeapon:
                itemId = finalWeaponProductId;
                break;
            case Purchase.DarkWeapon:
                itemId = darkWeaponProductId;
                break;
            case Purchase.AmericanKnife:
                itemId = americanKnifeProductId;
                break;
            case Purchase.RocketKnife:
                itemId = rocketKnifeProductId;
                break;
            case Purchase.GlassKnife:
                itemId = glassKnifeProductId;
                break;
            case Purchase.DestinyKnife:
                itemId = destinyKnifeProductId;
                break;
            case Purchase.NoAds:
                itemId = noAdsProductId;
                break;
            case Purchase.Coins1:
                itemId = coinsPack1ProductId;
                break;
            case Purchase.WeaponsPack1:
                itemId = weaponsPack1ProductId;
                break;
            case Purchase.WeaponsPack2:
                itemId = weaponsPack2ProductId;
                break;
            case Purchase.WeaponsPack3:
                itemId = weaponsPack3ProductId;
                break;
            case Purchase.WeaponsPack4:
                itemId = weaponsPack4ProductId;
                break;
            case Purchase.WeaponsPack5:
                itemId = weaponsPack5ProductId;
                break;
            case Purchase.WeaponsPack6:
                itemId = weaponsPack6ProductId;
                break;
            case Purchase.WeaponsPack7:
                itemId = weaponsPack7ProductId;
                break;
            case Purchase.WeaponsPack8:
                itemId = weaponsPack8ProductId;
                break;
            case Purchase.WeaponsPack9:
                itemId = weaponsPack9ProductId;
                break;
            case Purchase.WeaponsPack10:
                itemId = weaponsPack10ProductId;
                break;
            case Purchase.WeaponsPack11:
                itemId = weaponsPack11ProductId;
                break;
            case Purchase.WeaponsPack12:
                itemId = weaponsPack12ProductId;
                break;
        }

        // Scans every registered product, so the cost grows with the product count; because IDs
        // are unique, at most one product matches.
        foreach (var it in controller.products.all)
        {
            if (string.Equals(it.definition.id, itemId, StringComparison.Ordinal))
            {
                if (currencyCode)
                {
                    result = string.Format("{0} {1}", it.metadata.localizedPrice, it.metadata.isoCurrencyCode);
                }
                else
                {
                    result = string.Format("{0}", it.metadata.localizedPrice);
                }
            }
        }

        return result;
    }

    public void PurchaseWeapon(Purchase item)
    {
        // Ignores the call while another weapon purchase is pending or before initialization.
        if (purchaseWeaponClicked || !initialized) return;

        purchaseWeaponClicked = true;
        // Pause is locked for the store dialog; nothing in this method releases it.
        gameManager.LockPause = true;
        // Only the six single-weapon items start a transaction; other enum values set the flags
        // but call nothing in the store.
        if (item == Purchase.FantasyWeapon)
        {
            controller.InitiatePurchase(finalWeaponProductId);
        }
        else if (item == Purchase.DarkWeapon)
        {
            controller.InitiatePurchase(darkWeaponProductId);
        }
        else if (item == Purchase.AmericanKnife)
        {
            controller.InitiatePurchase(americanKnifeProductId);
        }
        else if (item == Purchase.RocketKnife)
        {
            controller.InitiatePurchase(rocketKnifeProductId);
        }
        else if (item == Purchase.GlassKnife)
        {
            controller.InitiatePurchase(glassKnifeProductId);
        }
        else if (item == Purchase.DestinyKnife)
        {
            controller.InitiatePurchase(destinyKnifeProductId);
        }
    }

    public void PurchaseNoAds()
    {
        // Also skips the purchase when GameManager already reports no-ads as owned.
        if (purchaseNoAdsClicked || gameManager.IsNoAdsPurchased() || !initialized) return;

        purchaseNoAdsClicked = true;
        controller.InitiatePurchase(noAdsProductId);
    }

    public void PurchaseCoins(int index)
    {
        if (purchaseCoinsClicked || !initialized) return;

        purchaseCoinsClicked = true;
        // Only index 1 is mapped; any other index marks the flag without calling the store.
        switch (index)
        {
            case 1:
                controller.InitiatePurchase(coinsPack1ProductId);
                break;
        }
    }

    public void PurchaseWeaponsPack(int index)
    {
        if (purchaseWeaponsPackClicked || !initialized) return;

        purchaseWeaponsPackClicked = true;
        gameManager.LockPause = true;
        // Indexes 1 to 12 map one-to-one to the weaponsPack constants; any other index starts no
        // transaction.
        switch (index)
        {
            case 1:
                controller.InitiatePurchase(weaponsPack1ProductId);
                break;
            case 2:
                controller.InitiatePurchase(weaponsPack2ProductId);
                break;
            case 3:
                controller.InitiatePurchase(weaponsPack3ProductId);
                break;
            case 4:
                controller.InitiatePurchase(weaponsPack4ProductId);
                break;
            case 5:
                controller.InitiatePurchase(weaponsPack5ProductId);
                break;
            case 6:
                controller.InitiatePurchase(weaponsPack6ProductId);
                break;
            case 7:
                controller.InitiatePurchase(weaponsPack7ProductId);
                break;
            case 8:
                controller.InitiatePurchase(weaponsPack8ProductId);
                break;
            case 9:
                controller.InitiatePurchase(weaponsPack9ProductId);
                break;
            case 10:
                controller.InitiatePurchase(weaponsPack10ProductId);
                break;
            case 11:
                controller.InitiatePurchase(weaponsPack11ProductId);
                break;
            case 12:
                controller.InitiatePurchase(weaponsPack12ProductId);
                break;
        }
    }

    public void RestoreIAP()
    {
        if (restoreClicked || !initialized) return;

        restoreClicked = true;
        // Uses the Apple store extension to restore earlier purchases. Unity IAP delivers each
        // restored non-consumable through ProcessPurchase, and the callback only reports whether
        // the request as a whole succeeded.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            // After a success restoreClicked stays true, so later calls return at once; after a
            // failure it is cleared so the user can retry.
            if (result)
            {
                guiManager.RestoreComplete();
            }
            else
            {
                restoreClicked = false;
            }
        });
    }

    /// <summary>
    /// Builds a string map of price, currency and receipt fields and sends it as the "iap" event.
    /// </summary>
    private void TrackIAP(PurchaseEventArgs e)
    {
        var dic = new Dictionary<string, string>();

        // localizedPrice is a decimal, and ToString formats it with the current culture.
        dic.Add("amount", e.purchasedProduct.metadata.localizedPrice.ToString());
        dic.Add("currency", e.purchasedProduct.metadata.isoCurrencyCode.ToString());

        // The raw receipt string is parsed by GooglePurchaseData to extract the purchase data and
        // signature.
        GooglePurchaseData pData = new GooglePurchaseData(e.purchasedProduct.receipt);
        dic.Add("receipt_data", pData.inAppPurchaseData);
        dic.Add("receipt_data_signature", pData.inAppDataSignature);

        AppLovin.TrackEvent("iap", dic);
    }

    private bool CheckReceipt(string productId)
    {
        var result = true;

        return result;
    }
}
