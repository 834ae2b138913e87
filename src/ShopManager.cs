/*
 * Runs the weapon shop screen. It pairs a ShopItems asset loaded from Resources with the UI tiles
 * under nine group transforms, copies saved per-weapon state from gameManager.playerData into the
 * items, and redraws every tile and the detail panel from those items. LoadShopData must run
 * before InitShop, which Start calls, because every redraw indexes shopData and the tile
 * references that InitGroup fills. Purchases by coins, rewarded videos, in-app payments, packs and
 * gifts change item state, selection and sale flags. The changes are then written back through
 * SaveShopData into the player data lists. Selection is held as an item state, and curItem tracks
 * the tile the player is viewing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Scripts.Utilities;
using System.Linq;

public class ShopManager : MonoBehaviour {
	[SerializeField] BetterToggleGroup toggleGroup;
	[SerializeField] Transform groupL, groupL2, groupM, groupH, groupM2, groupM3, groupM4, groupM5, groupM6;
	[SerializeField] Transform buyButton, getCoinsButton, watchAdsButton, buyButtonUSD;
    [SerializeField] Transform playButton, siteButton, lockedButton, dailyPrizeButton;
	[SerializeField] Text weaponName;
    [SerializeField] Image openL, openM, openH, closeM, closeH, openX1, openX2, openX3, closeX2, closeX3, logo;
	[SerializeField] AutoScroller autoScroller;
	/// <summary>
	/// Fraction of the price removed during a sale, with the result truncated to int. With 0.3, a
	/// price of 100 becomes (int)(100 - 30) = 70 and a price of 15 becomes (int)10.5 = 10.
	/// </summary>
	[SerializeField] float saleRatio;
	[SerializeField] ParticleSystem buyParticles;
	[SerializeField] GameObject loadingGo;

    ShopItems shopData;
    ShopItem curItem;
	/// <summary>
	/// Minimum age of the current sale before SetNewSale moves the discount to another random item.
	/// </summary>
	TimeSpan saleSpan = new TimeSpan(24, 0, 0);
    /// <summary>
    /// Running index into shopData shared across the InitGroup calls, so tile n in the combined
    /// group order is bound to shopData[n].
    /// </summary>
    int initIndex;
    /// <summary>
    /// Price of the cheapest closed coin-priced weapon the player cannot yet afford, recomputed by
    /// InitShop and compared against coin totals in RecalcAvailable. Each pass starts it at
    /// int.MaxValue, so if nothing qualifies no coin total reaches it.
    /// </summary>
    float minCost;

    GameManager gameManager;
    GuiManager guiManager;
    ParticlesManager particlesManager;
	IAPManager iapManager;

	/// <summary>
	/// Finds the managers once and routes toggle group changes into TglGroupOnChange, which then
	/// plays the tap sound because its sound parameter defaults to true.
	/// </summary>
	void Awake () {
		gameManager 		= FindObjectOfType<GameManager>();
		guiManager 			= FindObjectOfType<GuiManager>();
		iapManager 			= FindObjectOfType<IAPManager>();
		particlesManager 	= FindObjectOfType<ParticlesManager>();

		toggleGroup.OnChange += (Toggle newActive) => TglGroupOnChange (newActive);
	}

	/// <summary>
	/// Draws the shop and, after a delay, checks the collection achievements; shopData must already
	/// be filled by LoadShopData.
	/// </summary>
	void Start() {
		InitShop();
		StartCoroutine(CheckWeaponsAchievmentsSaved());
	}

    /// <summary>
    /// Loads the item definitions, overlays the saved per-weapon lists, then binds the UI tiles to
    /// the items.
    /// </summary>
    public void LoadShopData() {
		shopData = (ShopItems)Resources.Load("Shop/ShopItems");

		//  Adaptation for updates
		List<ItemState> states = gameManager.playerData.weaponStates;
        List<bool> novelty = gameManager.playerData.weaponsNovelty;
        List<bool> sales = gameManager.playerData.weaponsSale;
        List<float> adsPrice = gameManager.playerData.weaponsAdsPrice;
        // Pads the saved lists to the asset's size first, so the copy loop below can index states,
        // novelty and sales for every item.
        ShopVersionAdaptation (states, novelty, sales, adsPrice);		

		for (int i = 0; i < states.Count; i++) {
            shopData[i].state = states[i];
            shopData[i].isNew = novelty[i];
            shopData[i].isNowSale = sales[i];
        }

		if (adsPrice.Count == 0) return;
        // Saved ad prices are stored only for Ads items, in asset order: the k-th Ads item takes
        // adsPrice[k]. With Ads items at indexes 3 and 7, item 3 gets adsPrice[0] and item 7 gets
        // adsPrice[1].
        int adsCounter = 0;
        for (int i = 0; i < shopData.Length; i++) {
			if (shopData[i].priceType == PriceType.Ads) {
				shopData[i].price = adsPrice[adsCounter];
				adsCounter++;
			}
        }

        // Groups are bound in this fixed order, and together with the child order inside each
        // group this must match the order of shopData.
        initIndex = 0;
		InitGroup (groupL);
		InitGroup (groupL2);
		InitGroup (groupM);
		InitGroup (groupH);
		InitGroup (groupM2);
		InitGroup (groupM3);
		InitGroup (groupM4);
		InitGroup (groupM5);
		InitGroup (groupM6);
	}

	/// <summary>
	/// Copies item state back into the player data lists. savePlayerData and saveInCloud decide
	/// whether GameManager then persists locally and to the cloud, so a call with both false only
	/// updates the in-memory lists.
	/// </summary>
	void SaveShopData(bool savePlayerData = true, bool saveInCloud = false) {
		List<ItemState> states = gameManager.playerData.weaponStates;
		List<bool> novelty = gameManager.playerData.weaponsNovelty;
		List<bool> sales = gameManager.playerData.weaponsSale;
		List<float> adsPrice = gameManager.playerData.weaponsAdsPrice;
		// With more than one saved entry, the lists are overwritten in place by index; otherwise
		// they are rebuilt from scratch in asset order.
		if (states.Count > 1) {
			for (int i = 0; i < shopData.Length; i++) {
				states[i] = shopData[i].state;	
				novelty[i] = shopData[i].isNew;	
				sales[i] = shopData[i].isNowSale;
			}
		}
		else {
			states.Clear();
			novelty.Clear();
			sales.Clear();
			for (int i = 0; i < shopData.Length; i++) {
				states.Add(shopData[i].state);	
				novelty.Add(shopData[i].isNew);	
				sales.Add(shopData[i].isNowSale);
			}
		}

		// Ad prices use the same Ads-only, asset-order layout that LoadShopData reads.
		int adsCounter = 0;
		if (adsPrice.Count > 0) {
			for (int i = 0; i < shopData.Length; i++) {
				if (shopData[i].priceType == PriceType.Ads) {
					adsPrice[adsCounter] = shopData[i].price;
					adsCounter++;
				}
			}
		}
		else {
			adsPrice.Clear ();
			for (int i = 0; i < shopData.Length; i++) {
				if (shopData[i].priceType == PriceType.Ads) {
					adsPrice.Add(shopData[i].price);
					adsCounter++;
				}
			}
		}

		if (savePlayerData)
			gameManager.SavePlayerData ();					//	сохраняем

		if (saveInCloud)
			gameManager.SaveInCloud ();
	}

    /// <summary>
    /// Binds each child tile of a group to the next shopData item by finding its named child
    /// objects, and writes the item's price onto the tile.
    /// </summary>
    void InitGroup(Transform group) {
        foreach (Transform item in group) {
			ShopItem shopItem = shopData[initIndex];
			shopItem.stateImage = item.Find("Background").GetComponent<Image>();
			shopItem.toggle = item.GetComponent<Toggle>();
			shopItem.priceText = item.Find("Price").GetComponent<Text>();
			shopItem.priceText.text = String.Format("{0}", shopItem.price);
			shopItem.isNewImage = item.Find("New").GetComponent<Image>();
			shopItem.isVideoCostImage = item.Find("Video").GetComponent<Image>();
			shopItem.isUSDCostImage = item.Find("USD").GetComponent<Image>();
			shopItem.saleImage = item.Find("Sale").GetComponent<Image>();
			shopItem.numberText = item.Find("Number").GetComponent<Text>();
			// The weapon number is read from the tile's Number label; Convert.ToInt32 throws
			// FormatException if that label is not an integer.
			shopItem.number = Convert.ToInt32(shopItem.numberText.text);
            initIndex++;
        }
    }

	/// <summary>
	/// Clears the sale flag on a sale item the player has unlocked. It then puts a random item from
	/// GetClosedInGame on sale when nothing is on sale or the current sale is older than saleSpan.
	/// </summary>
	void SetNewSale() {
		ShopItem[] closedItems = shopData.GetClosedInGame();
		ShopItem nowSaleItem = shopData.GetNowSale();

		if (nowSaleItem != null)
			if (nowSaleItem.state != ItemState.Closed)
				nowSaleItem.isNowSale = false;								// если игрок разлочил - убираем скидку
				
		// With no candidates, nothing new is chosen and lastNewSale stays unchanged.
		if (closedItems.Length == 0) return;

		DateTime nowDate = DateTime.UtcNow;
		DateTime saleDate = gameManager.playerData.lastNewSale;

		bool isNowSaleNull = (nowSaleItem == null);
		// Example: a sale started at 10:00 UTC is replaced on the first call after 10:00 the next
		// day, because the difference must exceed 24 hours.
		bool daySkipped = ((nowDate - saleDate) > saleSpan);
		if (daySkipped) {
			DateTime checkDate = DateTime.UtcNow;
			daySkipped = ((checkDate - saleDate) > saleSpan);		// на случай если замутили с часами
		}

		if (isNowSaleNull || daySkipped) {
			// Random.Range with int arguments excludes the upper bound, so rand is a valid index.
			// The pick can land on the item that was already on sale.
			int rand = UnityEngine.Random.Range(0, closedItems.Length);
			if (nowSaleItem != null) {
				nowSaleItem.isNowSale = false;												//	метим как не рекламный
				nowSaleItem.priceText.text = String.Format("{0}", nowSaleItem.price);		//	убираем скидку
			}
			closedItems[rand].isNowSale = true;

			gameManager.playerData.lastNewSale = nowDate;								//	фиксируем дату
		}
	}

    /// <summary>
    /// Redraws every tile from item state and recomputes minCost. With isOnSelected false, the
    /// selected tile's toggle and the detail panel are left untouched; otherwise the selected item
    /// is reactivated through TglGroupOnChange and scrolled to.
    /// </summary>
    public void InitShop(bool isOnSelected = true) {
        minCost = int.MaxValue;
		// Sale flags must be settled before the loop, because the loop colours and reprices tiles
		// from isNowSale.
		SetNewSale();							//	всегда перед запуском

		for (int i = 0; i < shopData.Length; i++) {
			ShopItem item = shopData[i];
			item.toggle.interactable = true;
			
			//  отображение новинок
			if (item.isNew) item.isNewImage.enabled = true;
			else item.isNewImage.enabled = false;

			switch (item.state) {
				case ItemState.Open:
					item.stateImage.sprite 				= item.imageOpened;
					item.stateImage.color				= shopData.bgOpenColor;
					item.priceText.enabled 				= false;
					item.isVideoCostImage.enabled 		= false;
					item.isUSDCostImage.enabled 		= false;
					// Tiles from index 90 on show their number label once open, while closed tiles
					// below 90 take the closed background colour.
					if ( i >= 90 ) item.numberText.enabled = true;
					break;

				case ItemState.Closed:
					if (i < 90)
						item.stateImage.color 			= shopData.bgCloseColor;
					item.toggle.isOn 					= false;
					
					switch (item.priceType) {
						case PriceType.InGame:
							item.priceText.color 		= shopData.nonAvailableColor;
							break;
						case PriceType.Ads:
							item.priceText.color 		= shopData.availableColorAds;
							item.isVideoCostImage.enabled = true;
							//  добавляем отступ чтобы не конфликтовало с outline
							IncreaseText(ref item.priceText);
							break;
						case PriceType.USD:
							item.priceText.color 		= shopData.availableColorUSD;
							// For USD items, the coin number is replaced by the store's localized
							// price string.
							item.priceText.text			= iapManager.GetLocalizedPrice(item.purchaseId, true);
							break;
						default:
							break;
					}
					break;

				case ItemState.Selected:
					curItem 							= item;
					item.stateImage.sprite 				= item.imageOpened;
					item.stateImage.color				= shopData.bgOpenColor;
					item.priceText.enabled 				= false;
					item.isVideoCostImage.enabled 		= false;
					item.isUSDCostImage.enabled 		= false;
					if (isOnSelected) {
						item.toggle.isOn 				= true;			//	сохранение выделенным должно идти в конце
						// Passing false keeps this programmatic selection silent.
						TglGroupOnChange(item.toggle, false);
                        autoScroller.SetScrolState (i+1);
                    }
                    if (i >= 90) item.numberText.enabled = true;
					break;

				default:
					break;
			}

			// Only coin items continue past here: affordable prices take the available colour, and
			// unaffordable closed ones lower minCost. Because && binds tighter than ||, the
			// condition below reads (cheaper and closed) or minCost is zero.
			int coins = gameManager.Coins;
			//  оплату за видео и за деньги не обрабатываем
			if (item.priceType == PriceType.Ads || item.priceType == PriceType.USD) continue;

			//  давим зеленку если денег хватает
			if (item.price <= coins)
				item.priceText.color = shopData.availableColor;
			else
				if (item.price < minCost && item.state == ItemState.Closed || minCost == 0f)
					{ minCost = item.price; RecalcAvailable(gameManager.Coins); }

			//  высчитываем скидки
			if (item.isNowSale) {
				// The sale display overrides the colour set above and shows the truncated
				// discounted price, the same figure BuyButton charges.
				item.priceText.color 			= shopData.saleColor;
				item.priceText.text				= String.Format("{0}", (int)(item.price - saleRatio * item.price));
				item.saleImage.enabled 			= true;
			}
			else item.saleImage.enabled 		= false;
        }

        ShopItem selectedItem                   = shopData.GetSelected();

        // Only the state is set here; the tile is drawn as Selected on the next InitShop.
        if (selectedItem == null) shopData[0].state = ItemState.Selected;   //  восполняем если нету
    }

    /// <summary>
    /// Buys curItem at its sale or full price and makes it the selected weapon in place of the
    /// previous one, then redraws and saves to the cloud.
    /// </summary>
    public void BuyButton() {
		// Example: a price of 250 on sale with saleRatio 0.2 charges (int)(250 - 50) = 200. A
		// price set to 0 by the video or USD paths charges nothing.
		float finalPrice = (curItem.isNowSale) ? (int)(curItem.price - saleRatio * curItem.price) : curItem.price;
        curItem.isNowSale = false;
        gameManager.SpendMoney ((int)finalPrice);
        ShopItem selectedItem 			    = shopData.GetSelected ();
        if (selectedItem != null) selectedItem.state = ItemState.Open;
        curItem.state 				        = ItemState.Selected;

        particlesManager.EmitCoins(buyParticles);
        SoundManager.Play ("guiBuyKnife");
        AchivmentsControl.Instance.CheckWeapon (curItem.number);                
		AnalyticsManager.Instance.BuyKnifeEvent(curItem.name);

		// The redraw comes before the save, so any sale change SetNewSale makes inside InitShop is
		// saved as well.
		InitShop();
		SaveShopData(saveInCloud:true);
	}

	/// <summary>
	/// Unlocks an item without changing the selection, redrawing or saving; callers handle those
	/// steps.
	/// </summary>
	void GetWeapon(ShopItem item) {
		item.state 						    = ItemState.Open;
		item.isNowSale 					    = false;
		AchivmentsControl.Instance.CheckWeapon(item.number);
		AnalyticsManager.Instance.BuyKnifeEvent(item.name);
	}

	/// <summary>
	/// Unlocks the items at the given shopData indexes, then restores the previous selection,
	/// because GetWeapon sets any selected item in the pack to Open. The shop is not redrawn here.
	/// </summary>
	public void GetWeaponsPack(int[] indexes) {
		ShopItem selectedItem = shopData.GetSelected();
		for (int i = 0; i < indexes.Length; i++) {
			GetWeapon (shopData [indexes [i]]);
		}
		selectedItem.state = ItemState.Selected;
		SaveShopData(saveInCloud:true);
	}

	public void GetDailyPrizePack() {
		// Unlocks this fixed set of item indexes as one pack.
		int[] indexes = {65,64,63,62,61,60};
		GetWeaponsPack (indexes);
	}

	/// <summary>
	/// Closes every daily-gift item, and if the selected weapon is one of them, moves the selection
	/// to item 0 first. Nothing is saved or redrawn here.
	/// </summary>
	public void LockDailyPrizePack() {
		ShopItem selectedItem = shopData.GetSelected();
		//  filter daily items
		for (int j = 0; j < shopData.Length; j++) {
			if (shopData[j].dailyGift) {
  				if (shopData[j] == selectedItem) shopData[0].state = ItemState.Selected;
				shopData[j].state = ItemState.Closed;
			}
		}
	}

	/// <summary>
	/// Under the video limit, hides the button behind the loading indicator and plays a rewarded
	/// video whose reward callback is GetPriceReward; otherwise it shows the cooldown.
	/// </summary>
	public void WatchAdsButton() {
		if (!gameManager.CheckVideoLimit()) {
			guiManager.SetWatchingVideoCD();
			return;
		}

		SoundManager.Play("guiTap");
		loadingGo.SetActive(true);
		watchAdsButton.gameObject.SetActive(false);
		gameManager.ShowRewardedVideo(() => GetPriceReward(), "WeaponsVideo");
	}

	/// <summary>
	/// Each rewarded video lowers the price of a closed, unlocked Ads item by one. With a price of
	/// 3, the third video reaches 0 and buys the item through BuyButton for zero coins.
	/// </summary>
	void GetPriceReward() {
		if (curItem.priceType != PriceType.Ads)
			return;

		if (curItem.state != ItemState.Closed)
			return;

		if (curItem.locked)
			return;

		curItem.price--;
		//  если оружие теперь бесплатно
		if (curItem.price == 0) BuyButton();
		else {
			//  актуализируем значения
			curItem.priceText.text = String.Format("{0}", curItem.price);
			// Padding is applied again because the price text was just rewritten.
			IncreaseText(ref curItem.priceText);
			// This saves locally only; the cloud save happens once the item is bought.
			SaveShopData(saveInCloud:false);				//	сохраняем
		}

		FirebaseAnalyticsControl.Instance.WeaponAdsEvent(curItem.name);
	}

	/// <summary>
	/// Unlocks every closed, unlocked Ads item, leaving the selection and the tiles as they are.
	/// </summary>
	public void GetVideoCostWeapons() {
		for (int i = 0; i < shopData.Length; i++) {
			if (shopData[i].priceType == PriceType.Ads) {	
				if (shopData[i].state != ItemState.Closed) continue;
				if (shopData[i].locked != false) continue;
				GetWeapon(shopData[i]);
			}
		}
		SaveShopData(saveInCloud:false);									//	сохраняем без облачка
	}

	/// <summary>
	/// Does the same for USD items: each closed, unlocked one is unlocked without a redraw.
	/// </summary>
	public void GetUSDCostWeapons() {
		for (int i = 0; i < shopData.Length; i++) {
			if (shopData[i].priceType == PriceType.USD) {	
				if (shopData[i].state != ItemState.Closed) continue;
				if (shopData[i].locked != false) continue;
				GetWeapon(shopData[i]);
			}
		}
		SaveShopData(saveInCloud:false);									//	сохраняем без облачка
	}

	/// <summary>
	/// Only starts the store purchase for curItem; nothing is granted here.
	/// </summary>
	public void BuyButtonUSD() {
		iapManager.PurchaseWeapon(curItem.purchaseId);
	}

	/// <summary>
	/// Grants a bought item. Outside the weapons screen it is only unlocked; inside it, the item
	/// becomes curItem and goes through BuyButton at price 0, so it is also selected, redrawn and
	/// saved.
	/// </summary>
	public void FinishBuyUSD(Purchase item) {
		//  если не магазин то просто получаем оружие
		if (guiManager.GetCurrentGuiState() != GuiState.Weapons) {
			ShopItem purchaseItem = shopData.GetByPurchaseId(item);
			GetWeapon (purchaseItem);
		} 
		//  если магаз то выделяем покупаемый итем
		else {
			curItem = shopData.GetByPurchaseId(item);
			curItem.price = 0;		//  ставим 0 чтобы получить бесплатно
			BuyButton();			//  тут сохранения
		}
	}

    /// <summary>
    /// Makes a closed item the new selected weapon and marks it new; items that are not Closed are
    /// left unchanged. Unlike BuyButton, this does not redraw the shop.
    /// </summary>
    public void SetNew(int index) {
		ShopItem item = shopData[index];
        if (item == null) return;
		if (item.state == ItemState.Closed) {
			item.isNew = true;
            ShopItem selectedItem = shopData.GetSelected();
			if (selectedItem != null) selectedItem.state = ItemState.Open;
			item.state = ItemState.Selected;
			AchivmentsControl.Instance.CheckWeapon(shopData[index].number);
			EventManager.ChangeWeapon (item.number, item.coinsRatio);
			item.isNowSale = false;

			SaveShopData(saveInCloud:true);
        }
    }

    /// <summary>
    /// Returns true for both Open and Selected items.
    /// </summary>
    public bool Exists(int index) {
        if (shopData[index].state == ItemState.Closed) return false;
        else return true;
    }

    /// <summary>
    /// Handles a tile becoming active. Only an Open item takes over the selection; a Closed one
    /// just becomes curItem for preview, and the Selected item stays as it is. In both cases the
    /// detail panel is refreshed and the new flag is cleared.
    /// </summary>
    void TglGroupOnChange(Toggle newActive, bool sound = true) {
        ShopItem newActiveItem = shopData.GetShopItem (newActive);

		// Moving from the selected item to an open one demotes the old item first; the new one is
		// promoted below.
		if (curItem.state == ItemState.Selected && newActiveItem.state == ItemState.Open)
			curItem.state = ItemState.Open;
		else if (curItem.state == ItemState.Closed && newActiveItem.state == ItemState.Closed)
			curItem.state = ItemState.Closed;
		
		curItem = newActiveItem;

		if (curItem.state == ItemState.Open) {
			ShopItem selectedItem = shopData.GetSelected();											//	сброс выделения
			if (selectedItem != null) selectedItem.state = ItemState.Open;
			curItem.state = ItemState.Selected;
		}

        if (curItem.state == ItemState.Selected) {
			EventManager.ChangeWeapon (curItem.number, curItem.coinsRatio);	//  выделили текущее оружие
			AnalyticsManager.Instance.SelectKnifeEvent(curItem.name);
		}

		SetWeightSpecs(curItem.weight);
		SetCoinsRatioSpecs(curItem.coinsRatio);
		SetStateSpecs(curItem.state);

        if (curItem.isNew)
			curItem.isNew = false;

		if (sound)
			SoundManager.Play("guiTap");	//  звук

		// Only the in-memory player lists are updated here; nothing is persisted.
		SaveShopData(false, false);			//	сохраняем выделенное, без облачка
		gameManager.NextTutor(false);
    }

    /// <summary>
    /// Fills a three-slot weight indicator: L lights one slot, M two and H three, with the close
    /// images covering the unlit slots.
    /// </summary>
    void SetWeightSpecs(Weight weight) {
        switch (weight) {
            case Weight.L:
                openL.enabled     				= true;
                openM.enabled     				= false;
                openH.enabled     				= false;
                closeM.enabled    				= true;
                closeH.enabled     				= true;
                break;
            case Weight.M:
                openL.enabled     				= true;
                openM.enabled     				= true;
                openH.enabled     				= false;
                closeM.enabled    				= false;
                closeH.enabled     				= true;
                break;
            case Weight.H:
                openL.enabled     				= true;
                openM.enabled     				= true;
                openH.enabled     				= true;
                closeM.enabled    				= false;
                closeH.enabled     				= false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Uses the same three-slot scheme for the coin multiplier: x1 lights one slot, x2 two and x3
    /// three.
    /// </summary>
    void SetCoinsRatioSpecs(CoinsRatio ratio) {
        switch (ratio) {
            case CoinsRatio.x1:
                openX1.enabled     				= true;
                openX2.enabled     				= false;
                openX3.enabled     				= false;
                closeX2.enabled    				= true;
                closeX3.enabled     			= true;
                break;
            case CoinsRatio.x2:
                openX1.enabled     				= true;
                openX2.enabled     				= true;
                openX3.enabled     				= false;
                closeX2.enabled    				= false;
                closeX3.enabled     			= true;
                break;
            case CoinsRatio.x3:
                openX1.enabled     				= true;
                openX2.enabled     				= true;
                openX3.enabled     				= true;
                closeX2.enabled    				= false;
                closeX3.enabled     			= false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rebuilds the detail panel for curItem. It hides every action button, then shows the one that
    /// matches the state and price type, and sets the 3D preview, which receives the number minus
    /// one as its index.
    /// </summary>
    void SetStateSpecs(ItemState state) {
		int coins = gameManager.Coins;
		weaponName.text = String.Format("{0}", curItem.name);

		if (curItem.logo != null) {
			logo.sprite = curItem.logo;
			logo.enabled = true;
		} else {
			logo.enabled = false;
        }
        if (!string.IsNullOrEmpty(curItem.site)) siteButton.gameObject.SetActive(true);
        else siteButton.gameObject.SetActive(false);

        buyButton.gameObject.SetActive (false);
        getCoinsButton.gameObject.SetActive (false);
		watchAdsButton.gameObject.SetActive (false);
		buyButtonUSD.gameObject.SetActive (false);
        playButton.gameObject.SetActive(false);
        lockedButton.gameObject.SetActive(false);
        dailyPrizeButton.gameObject.SetActive(false);
		loadingGo.SetActive(false);

		switch (state) {
            case ItemState.Open:
            case ItemState.Selected:
                playButton.gameObject.SetActive (true);
				WeaponPreview3D.Instance.SetWeapon (curItem.number-1, ItemState.Open, curItem.state);
                break;
            case ItemState.Closed:
                // Locked and daily-gift items take precedence over any price type.
                if (curItem.locked) {
					WeaponPreview3D.Instance.SetWeapon(curItem.number-1, ItemState.Closed, curItem.state);
                    lockedButton.gameObject.SetActive(true);
                } else if (curItem.state == ItemState.Closed && curItem.dailyGift) {
					WeaponPreview3D.Instance.SetWeapon(curItem.number-1, ItemState.Closed, curItem.state);
                    dailyPrizeButton.gameObject.SetActive(true);
                } else {
					// The item counts as affordable when the full price, or the truncated sale
					// price while on sale, fits within the coins; && binds tighter than ||.
					// Example: with price 120, saleRatio 0.25 and 95 coins, Buy shows only if the
					// item is on sale, at a sale price of 90.
					if ((curItem.price <= coins || curItem.isNowSale && (int)(curItem.price - saleRatio * curItem.price) <= coins)
						&& curItem.priceType != PriceType.Ads && curItem.priceType != PriceType.USD) {
						//  если оружие стоит монет
						buyButton.gameObject.SetActive (true);
                        // The button reuses the tile's price text, so it shows the sale price set
                        // by InitShop.
                        buyButton.GetChild(0).GetComponent<Text>().text = curItem.priceText.text;
						WeaponPreview3D.Instance.SetWeapon (curItem.number-1, ItemState.Open, curItem.state);
					}
                    //  если оуж стоят монет и на них не хватает
					else if (curItem.priceType != PriceType.Ads && curItem.priceType != PriceType.USD) {
						// For a coin item the player cannot afford, this offers more coins and
						// previews the weapon as closed.
						getCoinsButton.gameObject.SetActive (true);
						WeaponPreview3D.Instance.SetWeapon (curItem.number-1, ItemState.Closed, curItem.state);
					} else {
						//  если вообще другой тип стоимости
						if (curItem.priceType == PriceType.Ads) {
							//  если видос есть то сразу даем кнопку иначе ставим лодинг
							if (gameManager.IsRewardedVideoLoaded()) watchAdsButton.gameObject.SetActive (true);
							else { loadingGo.SetActive(true); watchAdsButton.gameObject.SetActive (false); }
							// Until a video loads, the loading indicator stands in for the button;
							// SetWatchAdsButtonActive swaps the button in later.
							WeaponPreview3D.Instance.SetWeapon (curItem.number-1, ItemState.Open, curItem.state);
						}
						else if (curItem.priceType == PriceType.USD) {
							// A null localized price hides the USD button.
							string localizedPrice = iapManager.GetLocalizedPrice(curItem.purchaseId, false);
							//  если цена доступна в маркете то сразу даем кнопку иначе прячем
							if (localizedPrice != null) {
								buyButtonUSD.gameObject.SetActive (true);
								buyButtonUSD.GetChild(0).GetComponent<Text>().text = localizedPrice;
							} else buyButtonUSD.gameObject.SetActive (false);
							WeaponPreview3D.Instance.SetWeapon (curItem.number-1, ItemState.Open, curItem.state);
						}
					}
				}
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Replaces the loading indicator with the watch button, but only while curItem is a closed,
	/// unlocked Ads item, the same checks GetPriceReward applies.
	/// </summary>
	public void SetWatchAdsButtonActive() {
		if (curItem.priceType != PriceType.Ads)
			return;

		if (curItem.state != ItemState.Closed)
			return;

		if (curItem.locked)
			return;

		loadingGo.SetActive(false);
		watchAdsButton.gameObject.SetActive(true);
	}

    public void VisitWeaponSite() {
        Application.OpenURL(curItem.site);
    }

    /// <summary>
    /// Starts the weapons-button cue once coins reach minCost. A zero minCost, as before the first
    /// InitShop, is ignored.
    /// </summary>
    public void RecalcAvailable(int coins) {
		if (coins >= minCost && minCost != 0) {
			guiManager.WeaponsButtonAnim (true);
			StartCoroutine (SignWeaponsWithPause());
		}
    }

	public int AllWeaponsCount() {
		return shopData.Length;
	}

    /// <summary>
    /// Waits one second before marking the weapons button.
    /// </summary>
    IEnumerator SignWeaponsWithPause() {
        yield return new WaitForSeconds(1.0f);
        guiManager.SignWeapons(true);
	}

	/// <summary>
	/// Appends two spaces to trimmed texts longer than one character: "12" becomes "12  " while "5"
	/// stays unchanged.
	/// </summary>
	void IncreaseText(ref Text text) {
		string newText = text.text.Trim ();
		if (newText.Length > 1) newText += "  ";
		else return;
		text.text = newText;
	}

	/// <summary>
	/// Five seconds after start, grants achievement 14 if the first 12 items are all unlocked and
	/// achievement 19 if every item is; the first closed item found ends the check.
	/// </summary>
	IEnumerator CheckWeaponsAchievmentsSaved() {
		
		yield return new WaitForSeconds(5); 
		for (int i = 0; i < 12; i++) {
			if (shopData[i].state == ItemState.Closed)
				yield break;
		}
		AchivmentsControl.Instance.SetAchievment(14);

		for (int i = 12; i < shopData.Length; i++) {
			if (shopData[i].state == ItemState.Closed)
				yield break;
		}
		AchivmentsControl.Instance.SetAchievment(19);
	}

	/// <summary>
	/// Extends the saved lists to match an asset with more items. Example: 50 items and 45 saved
	/// states appends five entries that are Closed, not new and not on sale.
	/// </summary>
	void ShopVersionAdaptation(List<ItemState> states, List<bool> novelty, List<bool> sales, List<float> adsPrice) {
		//  actualize 1-dim values adaptation for version updates
		if (states.Count != shopData.Length) {
            //  adapt closed items number (popular scenario after updates)
            int diff = shopData.Length - states.Count;
            for (int j = 0; j < diff; j++) {
                states.Add(ItemState.Closed);
                novelty.Add(false);
                sales.Add(false);
            }
        }
		//	adapt adsPrices (popular scenario after updates)
		if (adsPrice.Count != shopData.GetAllVideoCostWeaponsCount()) {
            int adsCounter = 0;
            for (int i = 0; i < shopData.Length; i++) {
                if (shopData[i].priceType == PriceType.Ads) {
                    adsCounter++;
                    if (adsCounter > adsPrice.Count)
                        adsPrice.Add(shopData[i].price);
                }
            }
        }
	}
}
