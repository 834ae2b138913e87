/*
 * Drives the game's whole 2D interface from one scene component: it swaps full-screen windows,
 * shows and hides the bottom button row, runs pop-ups over a dimming overlay, and pushes score,
 * coin and tutorial values into texts and animators. Screens are switched through ChangeState,
 * which stores the current and previous GuiState and activates the matching RectTransform, while
 * the golden shop opens as a modal overlay that leaves the stored state alone. Button handlers
 * mostly fire EventManager events or call the managers that Awake looks up, and other managers
 * call the public Set and Callback methods back. Dialogs share one pattern: FadeScreen(true) plus
 * SetActive(true) to open, and an "exit" animator trigger plus FadeScreen(false) to close.
 */
using System.Collections;
using Scripts.Data;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gui manager.
/// </summary>
public class GuiManager : MonoBehaviour
{
	#region Components

	/// <summary>
	/// Manager references filled once in Awake by scene lookup and used by the handlers below; a
	/// manager that is missing from the scene leaves its field null.
	/// </summary>
	private ShopManager shopManager;
	private AchivmentsManager achivmentsManager;
	private GachaControl gachaControl;
	private NativeShare nativeShare;
	private ParticlesManager particlesManager;
	private GameManager gameManager;
	private IAPManager iapManager;
	private CameraControl cameraControl;
	private GoldenShopControl goldenShopControl;
	private ScreenShooter screenShooter;
	private DailyPrizeControl dailyPrizeControl;
	private Promo promo;
	private FirebaseStorageControl firebaseStorageControl;

	#endregion

	#region UI GameObjects

	[SerializeField]
	private RectTransform gamePlay;
	[SerializeField]
	private RectTransform menu;
	[SerializeField]
	private RectTransform always;
	[SerializeField]
	private RectTransform weapons;
	[SerializeField]
	private RectTransform achivments;
	[SerializeField]
	private RectTransform about;
	[SerializeField]
	private RectTransform comboTimerRect;
	[SerializeField]
	private RectTransform goldenShop;
	[SerializeField]
	private RectTransform language;
	[SerializeField]
	private RectTransform downButtonGroup;
	[SerializeField]
	private RectTransform settings;
	[SerializeField]
	private RectTransform dailyPrize;

	/// <summary>
	/// Paired by index with attemptsNumbers: SetTargetAttempt(i, ...) changes image i and text i
	/// together, so both arrays need at least as many entries as the largest index passed.
	/// </summary>
	[SerializeField]
	private Image[] attemptsImages;
	[SerializeField]
	private Text[] attemptsNumbers;
	[SerializeField]
	private Text[] buttonsText;

	[SerializeField]
	private Text gameModeText;
	[SerializeField]
	private Text coinsText;
	[SerializeField]
	private Text bestText;
	[SerializeField]
	private Text bestNumber;
	[SerializeField]
	private Text currentNumber;
	[SerializeField]
	private Text currentNumberAnimCopy;
	[SerializeField]
	private Text currentText;
	[SerializeField]
	private Text arrowUpText;
	[SerializeField]
	private Text pricingCount;
	[SerializeField]
	private Text pricingCombo;
	[SerializeField]
	private Text pointsText;
	[SerializeField]
	private Text nextModeButtonText;
	[SerializeField]
	private Text prevModeButtonText;
	[SerializeField]
	private Text recordText;

	[SerializeField]
	private Text promoResultText;
	[SerializeField]
	private Text cloudResultText;

	[SerializeField]
	private Transform prevModeButton;
	[SerializeField]
	private Transform nextModeButton;
	[SerializeField]
	private Transform rewardButton;
	[SerializeField]
	private Transform aboutButton;
	[SerializeField]
	private Transform leaderButton;
	[SerializeField]
	private Transform shareButton;
	[SerializeField]
	private Transform collectButton;
	[SerializeField]
	private Transform bagesButton;
	[SerializeField]
	private Transform noAdsButton;
	[SerializeField]
	private Transform restoreButton;
	[SerializeField]
	private Transform restoreButton2;
	[SerializeField]
	private Transform arrowUp;
	[SerializeField]
	private Transform droneMessage;
	[SerializeField]
	private Transform arrowLeft;
	[SerializeField]
	private Transform zenCombo;
	[SerializeField]
	private Transform endlessPrize;
	[SerializeField]
	private Transform targetChest;
	[SerializeField]
	private Transform fullTutor;
	[SerializeField]
	private Transform popUpReviveToReward;
	[SerializeField]
	private Transform popUpRestoreComplete;
	[SerializeField]
	private Transform endlessTakeShoot;
	[SerializeField]
	private Transform popUpNoConnection;
	[SerializeField]
	private Transform popUpNewVersion;
	[SerializeField]
	private Transform shop3dIcon;
	[SerializeField]
	private Transform popUpPromoCode;
	[SerializeField]
    private Transform popUpCloudSave;
    [SerializeField]
    private Transform popUpRestoreCloudSave;

	[SerializeField]
	private Image weaponsButtonImage;
	[SerializeField]
	private Image achievementsButtonImage;
	[SerializeField]
	private Image fadeImage;
	[SerializeField]
	private Image smileImage;
	[SerializeField]
	private Image dailyGiftShareImage;
	[SerializeField]
	private Image newRecordShareImage;

	/// <summary>
	/// Tint for the weapons or achievements bottom button while its screen is open; nonActiveColor
	/// restores the button when the screen closes, on Play and on Home.
	/// </summary>
	[SerializeField]
	private Color activeColor;
	[SerializeField]
	private Color nonActiveColor;

	[SerializeField]
	private Animator signWeaponsAnim;
	[SerializeField]
	private Animator signAchivmentsAnim;
	[SerializeField]
	private Animator buttonWeaponsAnim;
	[SerializeField]
	private Animator buttonAchivmentsAnim;
	[SerializeField]
	private Animator coinsAnim;
	[SerializeField]
	private Animator turnCountAnim;
	[SerializeField]
	private Animator arrowUpAnim;
	[SerializeField]
	private Animator tutorAnim;
	[SerializeField]
	private Animator pricingAnim;
	[SerializeField]
	private Animator comboTimerAnim;
	[SerializeField]
	private Animator attemptsAnim;
	[SerializeField]
	private Animator currentTextAnim;
	[SerializeField]
	private Animator pointsAnim;
	[SerializeField]
	private Animator currentNumberAnim;
	[SerializeField]
	private Animator currentNumberCopyAnim;
	[SerializeField]
	private Animator smileAnim;
	[SerializeField]
	private Animator bestNumberAnim;

	[SerializeField]
	private GameObject boomParticles;
	[SerializeField]
	private GameObject newRecord;
	[SerializeField]
	private GameObject newRecordNotify;
	[SerializeField]
	private GameObject flash;
	[SerializeField]
	private GameObject shareReward;
	[SerializeField]
	private GameObject disclaimer;
	[SerializeField]
	private GameObject newRecordTextGo;
	[SerializeField]
	private GameObject storageAlarm;
	[SerializeField]
	private GameObject promoLoading;
	[SerializeField]
	private GameObject promoCodeApplyButtonGo;
	[SerializeField]
	private GameObject popUpWatchingVideoCD;
	[SerializeField]
	private GameObject popUpPause;
	[SerializeField]
    private GameObject cloudLoading;

	[SerializeField]
	private InputField promoCodeInputField;

	[SerializeField]
	private Button cloudSaveButton;
	[SerializeField]
    private Button cloudDownloadButton;

	[SerializeField]
	private Sprite iosLeadersSprite;
	[SerializeField]
	private Sprite androidLeadersSprite;
	[SerializeField]
	private Sprite iosShareSprite;
	[SerializeField]
	private Sprite androidShareSprite;

	#endregion

	#region State
	/// <summary>
	/// Handle to the running ComboTimerOn shrink, kept so SetComboTimer can stop it before starting
	/// another or when the timer hides.
	/// </summary>
	private Coroutine comboTimer;
	/// <summary>
	/// Handle to the running Fade, so a new FadeScreen call can stop the previous fade before it
	/// starts; Fade sets this back to null when it finishes.
	/// </summary>
	private Coroutine fadeScreenCoroutine;
	/// <summary>
	/// Full width of the combo bar, read in Awake before any shrinking, so every ComboTimerOn run
	/// starts from the full width and not from a partly shrunk width.
	/// </summary>
	private float startWidthComboTimer;
	/// <summary>
	/// These four flags remember whether a sign or button animation trigger has already fired, so
	/// repeated requests do not fire the trigger again until an anim=false call clears the flag.
	/// </summary>
	private bool weaponSigned;
	private bool weaponAnimated;
	private bool achievementSigned;
	private bool achievementAnimated;
	/// <summary>
	/// True while the golden shop overlay is open; curGuiState keeps the screen beneath it, so the
	/// Escape handler and ShowDailyPrize check this flag before they look at the state.
	/// </summary>
	private bool modalWindowOpened;
	/// <summary>
	/// The screen shown now and the one before it; ChangeState and the close-screen handlers use
	/// prevGuiState to return to the screen the user came from.
	/// </summary>
	private GuiState curGuiState;
	private GuiState prevGuiState;

	#endregion

	#region Filds
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Each lookup returns the first active object of that type in the scene.
		shopManager = FindObjectOfType<ShopManager>();
		achivmentsManager = FindObjectOfType<AchivmentsManager>();
		gachaControl = FindObjectOfType<GachaControl>();
		nativeShare = FindObjectOfType<NativeShare>();
		particlesManager = FindObjectOfType<ParticlesManager>();
		gameManager = FindObjectOfType<GameManager>();
		iapManager = FindObjectOfType<IAPManager>();
		cameraControl = FindObjectOfType<CameraControl>();
		goldenShopControl = FindObjectOfType<GoldenShopControl>();
		screenShooter = FindObjectOfType<ScreenShooter>();
		dailyPrizeControl = FindObjectOfType<DailyPrizeControl>();
		promo = FindObjectOfType<Promo>();
		firebaseStorageControl = FindObjectOfType<FirebaseStorageControl>();
		// Read here, before anything can shrink the combo bar.
		startWidthComboTimer = comboTimerRect.rect.width;
		// Subscribed here and removed in OnDestroy.
		EventManager.onStorageAlarm += SetStorageAlarm;
	}

	private void OnDestroy()
	{
		EventManager.onStorageAlarm -= SetStorageAlarm;
	}

	private void Start()
	{
		// Starts the gacha counter at launch; CheckGacha later restarts or stops it whenever the
		// screen changes.
		gachaControl.Init();
		InitAdsButtons();
		SetLeadersButton();
		SetShareButton();
	}

	private void Update()
	{
		// Escape, which Unity also reports for the Android back button, is ignored while the
		// new-modes tutorial flag is set; the states GoldenShop and DailyPrize have no case below,
		// so the key does nothing there.
		if (Input.GetKeyDown(KeyCode.Escape) && !gameManager.playerData.newModsTutor)
		{
			// The overlay is closed first, so the screen beneath it stays as it was and only a
			// second press acts on that screen.
			if (modalWindowOpened)
			{
				ButtonCloseGoldenShop();
				return;
			}

			switch (curGuiState)
			{
				case GuiState.GamePlay:
				case GuiState.About:
				case GuiState.Settings:
					ButtonHome();
					break;
				case GuiState.Achivments:
					ButtonCloseAchivments();
					break;
				case GuiState.Weapons:
					ButtonCloseWeapons();
					break;
				case GuiState.Language:
					ButtonSettings();
					break;
				case GuiState.Menu:
					// Player data is saved before Quit, so progress made in this session is
					// written out when back is pressed on the main menu.
					gameManager.SavePlayerData();
					Application.Quit();
					break;
			}
		}
	}

	/// <summary>
	/// The Android sprite is assigned on every platform here.
	/// </summary>
	private void SetLeadersButton()
	{
		leaderButton.GetComponent<Image>().sprite = androidLeadersSprite;
	}
	private void SetShareButton()
	{
		shareButton.GetComponent<Image>().sprite = androidShareSprite;
		newRecordShareImage.sprite = androidShareSprite;
		dailyGiftShareImage.sprite = androidShareSprite;
	}

	#endregion

	#region State fuctions

	/// <summary>
	/// Hides the no-ads button once that purchase is owned and refreshes the golden shop pack
	/// buttons. The bottom button group's Y position is set from the same flag, unless the
	/// next-modes tutorial flag is set: for example, with no-ads owned the group sits at y = 20,
	/// otherwise at y = 50. The X position is kept.
	/// </summary>
	public void InitAdsButtons()
	{
		var noAdsPurchased = gameManager.IsNoAdsPurchased();
		var starterPackPurchased = gameManager.IsStarterPackPurchase();
		noAdsButton.gameObject.SetActive(!noAdsPurchased);

		goldenShopControl.InitPacksButtons();

		if (!gameManager.playerData.gotoNextModsTutor)
		{
			downButtonGroup.anchoredPosition = new Vector2(downButtonGroup.anchoredPosition.x, noAdsPurchased ? 20 : 50);
		}

		gameManager.GeneratorEndlessTVInit();
	}

	/// <summary>
	/// Change gui state.
	/// </summary>
	/// <param name="state">State.</param>
	public void ChangeState(GuiState state)
	{
		// Returning early on the same state keeps prevGuiState from being overwritten with the
		// current state, which would leave the close handlers nowhere to go back to.
		if (curGuiState == state)
			return;

		prevGuiState = curGuiState;
		curGuiState = state;
		// ShowWindow hides the window of prevGuiState, so both fields have to be updated before
		// this call.
		ShowWindow(GetWindow(curGuiState));
		// The bottom buttons and the gacha counter are refreshed on every real state change, after
		// the new window is active.
		SwitchDownButtons(state);
		CheckGacha();
	}

	/// <summary>
	/// Return to the last state.
	/// </summary>
	private void ReturnState()
	{
		// Swaps current and previous, so two calls in a row end on the screen where they started.
		var lastState = prevGuiState;
		prevGuiState = curGuiState;
		curGuiState = lastState;
		ShowWindow(GetWindow(curGuiState));
	}

	/// <summary>
	/// Show window with transition.
	/// </summary>
	/// <param name="rect">Rect.</param>
	private void ShowWindow(RectTransform rect)
	{
		// Hides the window of prevGuiState rather than the one on screen, so callers must set
		// prevGuiState before calling.
		GetWindow(prevGuiState).gameObject.SetActive(false);
		rect.gameObject.SetActive(true);
	}

	/// <summary>
	/// Gets the window.
	/// </summary>
	/// <returns>The window.</returns>
	/// <param name="state">State.</param>
	private RectTransform GetWindow(GuiState state)
	{
		// States with no case, including any GuiState value added later, resolve to the gameplay
		// window.
		var window = gamePlay;
		switch (state)
		{
			case GuiState.GamePlay:
				window = gamePlay;
				break;
			case GuiState.Menu:
				window = menu;
				break;
			case GuiState.Weapons:
				window = weapons;
				break;
			case GuiState.Achivments:
				window = achivments;
				break;
			case GuiState.About:
				window = about;
				break;
			case GuiState.GoldenShop:
				window = goldenShop;
				break;
			case GuiState.Language:
				window = language;
				break;
			case GuiState.Settings:
				window = settings;
				break;
			case GuiState.DailyPrize:
				window = dailyPrize;
				break;
			default:
				break;
		}

		return window;
	}

	/// <summary>
	/// Gets the current GUI state.
	/// </summary>
	/// <returns>The current GUI state.</returns>
	public GuiState GetCurrentGuiState()
	{
		return curGuiState;
	}

	/// <summary>
	/// Determines whether this instance is any modal window opened.
	/// </summary>
	/// <returns><c>true</c> if this instance is any modal window opened; otherwise, <c>false</c>.</returns>
	public bool IsAnyModalWindowOpened()
	{
		return modalWindowOpened;
	}

	/// <summary>
	/// Opens the modal window.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="value">If set to <c>true</c> value.</param>
	private void OpenModalWindow(GuiState state, bool value = true)
	{
		// Opening shows the overlay window and hides the current screen's window; closing reverses
		// both. curGuiState is not changed, so on closing the screen beneath comes back and its
		// bottom buttons are restored.
		GetWindow(state).gameObject.SetActive(value);
		GetWindow(curGuiState).gameObject.SetActive(!value);
		modalWindowOpened = value;
		// While the overlay is open the bottom buttons follow the overlay's state; once it is
		// closed they follow the current screen again.
		SwitchDownButtons(value ? state : curGuiState);
		CheckGacha();
	}

	/// UI ELEMENTS ACTIONS
    /// <summary>
    /// Buttons the switch mode.
    /// </summary>
    /// <param name="next">If set to <c>true</c> next.</param>
    public void ButtonSwitchMode(bool next)
	{
		EventManager.SwitchMode(next);
		SoundTap();
	}

	/// <summary>
	/// Button play.
	/// </summary>
	public void ButtonPlay()
	{
		// Both bottom buttons are set back to their inactive color and the 3D weapon preview is
		// turned off before the gameplay event fires.
		achievementsButtonImage.color = nonActiveColor;
		weaponsButtonImage.color = nonActiveColor;
		WeaponPreview3D.Instance.Disable();
		EventManager.GamePlay();
		SoundTap();
	}

	/// <summary>
	/// Button restart.
	/// </summary>
	public void ButtonRestart()
	{
		EventManager.Restart();
	}

	/// <summary>
	/// Buttons the home.
	/// </summary>
	public void ButtonHome()
	{
		achievementsButtonImage.color = nonActiveColor;
		weaponsButtonImage.color = nonActiveColor;
		EventManager.Menu();
		SoundTap();
		WeaponPreview3D.Instance.Disable();
		// An empty trigger with value false makes SetTutor fire its "default" trigger, which takes
		// any tutorial hint off the screen.
		SetTutor(string.Empty, false);
	}

	/// <summary>
	/// Buttons the golden shop.
	/// </summary>
	public void ButtonGoldenShop()
	{
		// Without internet the shop does not open and the no-connection pop-up is shown in its
		// place.
		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}

		SetTutor(string.Empty, false);
		goldenShopControl.Init();
		// The shop is filled by Init before it becomes visible.
		OpenModalWindow(GuiState.GoldenShop, true);
		SoundTap();
	}

	/// <summary>
	/// Buttons the close golden shop.
	/// </summary>
	public void ButtonCloseGoldenShop()
	{
		OpenModalWindow(GuiState.GoldenShop, false);
		SoundTap();
	}
	/// <summary>
	/// Buttons the weapons.
	/// </summary>
	public void ButtonWeapons()
	{
		SetTutor(string.Empty, false);

		// Pressing the weapons button while its screen is open closes that screen.
		if (curGuiState == GuiState.Weapons)
		{
			ButtonCloseWeapons();
			return;
		}

		if (curGuiState == GuiState.Achivments)
		{
			// Achievements are closed with full = false, so there is no tap sound and no restart.
			// Trace from Menu: opening achievements gives prev Menu, cur Achivments; this close
			// gives prev Achivments, cur Menu; ChangeState(Weapons) then gives prev Menu, so
			// closing weapons later returns to Menu and not to achievements.
			ButtonCloseAchivments(false);
		}

		weaponsButtonImage.color = activeColor;
		// Opening the screen clears the weapons notification sign and the button animation, which
		// resets their flags so they can fire again later.
		SignWeapons(false);
		WeaponsButtonAnim(false);
		ChangeState(GuiState.Weapons);
		shopManager.InitShop();
		WeaponPreview3D.Instance.Enable();
		SoundTap();
	}

	/// <summary>
	/// Buttons the close weapons.
	/// </summary>
	/// /// <param name="full">If set to <c>true</c> full.</param>
	public void ButtonCloseWeapons(bool full = true)
	{
		weaponsButtonImage.color = nonActiveColor;
		// Returns to the screen stored before weapons opened, then puts the camera back to its
		// normal setup.
		ChangeState(prevGuiState);
		WeaponPreview3D.Instance.Disable();
		cameraControl.SetParametrs(true);
		// With full = false the caller is switching straight to the other screen, so the sound and
		// the restart event are skipped.
		if (!full) return;

		SoundTap();
		EventManager.Restart();
	}

	/// <summary>
	/// Buttons the achivments.
	/// </summary>
	public void ButtonAchivments()
	{
		SetTutor(string.Empty, false);

		if (curGuiState == GuiState.Achivments)
		{
			ButtonCloseAchivments();
			return;
		}

		if (curGuiState == GuiState.Weapons)
		{
			// Mirrors ButtonWeapons: weapons are closed without a restart so that the achievements
			// screen opens next.
			ButtonCloseWeapons(false);
		}

		achievementsButtonImage.color = activeColor;
		ChangeState(GuiState.Achivments);
		achivmentsManager.InitAchivments();
		SoundTap();

		// The SetWeapon event fires only when the game is outside its menu state.
		if (gameManager.gameState != GameState.Menu)
		{
			EventManager.SetWeapon();
		}
	}

	/// <summary>
	/// Buttons the close achivments.
	/// </summary>
	/// <param name="full">If set to <c>true</c> full.</param>
	public void ButtonCloseAchivments(bool full = true)
	{
		// Same as ButtonCloseWeapons except that no weapon preview needs turning off.
		achievementsButtonImage.color = nonActiveColor;
		ChangeState(prevGuiState);
		cameraControl.SetParametrs(true);
		if (!full) return;

		SoundTap();
		EventManager.Restart();
	}

	/// <summary>
	/// Buttons the leaders board.
	/// </summary>
	public void ButtonLeadersBoard()
	{
		SoundTap();
		// Scores are pushed before the platform leaderboard is shown.
		gameManager.PushLeadersBoards();
		SocialHelper.Instance.ShowLeaderBoard();
		AnalyticsManager.Instance.LeadersButtonEvent();
	}

	public void ButtonAbout()
	{
		ChangeState(GuiState.About);
		SoundTap();
	}

	#region Settings
	/// <summary>
	/// Buttons the settings.
	/// </summary>
	public void ButtonSettings()
	{
		ChangeState(GuiState.Settings);
		SoundTap();
	}

	/// <summary>
	/// Buttons the language.
	/// </summary>
	public void ButtonLanguage()
	{
		ChangeState(GuiState.Language);
		SoundTap();
	}

	/// <summary>
	/// Buttons the restore IA.
	/// </summary>
	public void ButtonRestoreIAP()
	{
		SoundTap();
		iapManager.RestoreIAP();
	}

	/// <summary>
	/// IAPs the restore complete.
	/// </summary>
	public void RestoreComplete()
	{
		// Called once a purchase restore finishes; the pop-up is closed through
		// ButtonRestoreIAPOK.
		FadeScreen(true);
		popUpRestoreComplete.gameObject.SetActive(true);
	}

	public void ButtonRestoreIAPOK()
	{
		SoundTap();
		FadeScreen(false);
		// Pop-ups in this class close by firing their "exit" animator trigger, always together
		// with FadeScreen(false), rather than by deactivating the object here.
		popUpRestoreComplete.GetComponent<Animator>().SetTrigger("exit");
	}

	/// <summary>
	/// Rate this instance.
	/// </summary>
	public void ButtonRate()
	{
		// Without internet the store page is not opened and the no-connection pop-up is shown.
		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}

		Application.OpenURL(GetAppLink());
		// The rate achievement is recorded as soon as the page opens; nothing checks that a rating
		// was given.
		AchivmentsControl.Instance.Rate();
		SoundTap();
	}

	/// <summary>
	/// Fixed store link, shared by ButtonRate, ButtonShare and the new-version pop-up.
	/// </summary>
	private string GetAppLink()
	{
		return "http://bit.ly/2vmsP1j";
	}

	/// <summary>
	/// Buttons the website.
	/// </summary>
	public void ButtonGoToSite(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// Buttons the face book.
	/// </summary>
	public void ButtonFaceBook()
	{
		// Each social button follows the same order: internet check, open the page, record the
		// matching achievement, then play the tap sound.
		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}
		Application.OpenURL("https://www.facebook.com/PrivoraGames/");
		AchivmentsControl.Instance.FaceBook();
		SoundTap();
	}

	/// <summary>
	/// Buttons the twitter.
	/// </summary>
	public void ButtonTwitter()
	{

		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}

		Application.OpenURL("https://twitter.com/FlippyKnife/");
		AchivmentsControl.Instance.Twitter();
		SoundTap();
	}

	/// <summary>
	/// Buttons the instagram.
	/// </summary>
	public void ButtonInstagram()
	{
		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}

		Application.OpenURL("https://www.instagram.com/flippyknife/");
		AchivmentsControl.Instance.Instagram();
		SoundTap();
	}
	#endregion
	/// <summary>
	/// Share.
	/// </summary>
	public void ButtonShare()
	{
		// Only the menu, achievements and weapons screens have their own share text; from any
		// other screen the text stays empty and the message is just a space followed by the store
		// link.
		var text = string.Empty;
		switch (curGuiState)
		{
			case GuiState.Menu:
				text = LocalizationManager.Instance.GetTextByKey("sh_mdescr");
				break;
			case GuiState.Achivments:
				text = LocalizationManager.Instance.GetTextByKey("sh_bdescr");
				break;
			case GuiState.Weapons:
				text = LocalizationManager.Instance.GetTextByKey("sh_kdescr");
				break;
		}

		// The text and the store link are joined with a space and sent together with a screenshot
		// under a fixed file name.
		nativeShare.ShareScreenshotWithText(string.Format("{0} {1}", text, GetAppLink()), "FlippyKnife.png");
		SoundTap();

		AnalyticsManager.Instance.ShareButtonEvent();
	}

	/// <summary>
	/// Switchs the buttons text.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	private void SwitchButtonsText(bool value)
	{
		// Turns every label in buttonsText on or off together.
		foreach (var text in buttonsText)
		{
			text.enabled = value;
		}
	}

	/// <summary>
	/// Switch low buttons by gui state
	/// </summary>
	private void SwitchDownButtons(GuiState state)
	{
		// Skipped during the swipe tutorial, so SetTutorButtons keeps control of the bottom
		// buttons until that flag is cleared.
		if (gameManager.playerData.swipeTutor) return;
		
		switch (state)
		{
			case GuiState.Menu:
				SwitchButtonsText(true);
				prevModeButton.gameObject.SetActive(false);
				nextModeButton.gameObject.SetActive(false);
				collectButton.gameObject.SetActive(true);
				bagesButton.gameObject.SetActive(true);
				shareButton.gameObject.SetActive(true);
				leaderButton.gameObject.SetActive(true);
				rewardButton.gameObject.SetActive(true);
				aboutButton.gameObject.SetActive(true);
				break;

			case GuiState.GamePlay:
				SwitchButtonsText(true);
				prevModeButton.gameObject.SetActive(true);
				nextModeButton.gameObject.SetActive(true);
				collectButton.gameObject.SetActive(true);
				bagesButton.gameObject.SetActive(true);
				leaderButton.gameObject.SetActive(true);
				rewardButton.gameObject.SetActive(false);
				shareButton.gameObject.SetActive(false);
				aboutButton.gameObject.SetActive(false);
				break;

			case GuiState.Achivments:
			case GuiState.Weapons:
				SwitchButtonsText(true);
				prevModeButton.gameObject.SetActive(false);
				nextModeButton.gameObject.SetActive(false);
				collectButton.gameObject.SetActive(true);
				bagesButton.gameObject.SetActive(true);
				leaderButton.gameObject.SetActive(true);
				aboutButton.gameObject.SetActive(true);
				shareButton.gameObject.SetActive(true);
				rewardButton.gameObject.SetActive(false);
				break;

			// The info screens and overlays hide all eight bottom buttons; SwitchButtonsText is
			// not called here, so the labels keep whatever state they had.
			case GuiState.About:
			case GuiState.GoldenShop:
			case GuiState.Language:
			case GuiState.Settings:
			case GuiState.DailyPrize:
				prevModeButton.gameObject.SetActive(false);
				nextModeButton.gameObject.SetActive(false);
				collectButton.gameObject.SetActive(false);
				bagesButton.gameObject.SetActive(false);
				leaderButton.gameObject.SetActive(false);
				rewardButton.gameObject.SetActive(false);
				shareButton.gameObject.SetActive(false);
				aboutButton.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Step of the tutorial's bottom-button reveal: 0 hides all eight buttons, 1 shows only
	/// collect, 2 adds the mode arrows, 3 adds the leaderboard and badges buttons. Steps 1 to 3
	/// leave reward, share and about as they were, and any other count changes nothing.
	/// </summary>
	public void SetTutorButtons(int count)
	{
		switch (count)
		{
			case 0:
				rewardButton.gameObject.SetActive(false);
				shareButton.gameObject.SetActive(false);
				aboutButton.gameObject.SetActive(false);
				leaderButton.gameObject.SetActive(false);
				bagesButton.gameObject.SetActive(false);
				collectButton.gameObject.SetActive(false);
				prevModeButton.gameObject.SetActive(false);
				nextModeButton.gameObject.SetActive(false);
				break;
			case 1:
				leaderButton.gameObject.SetActive(false);
				bagesButton.gameObject.SetActive(false);
				collectButton.gameObject.SetActive(true);
				prevModeButton.gameObject.SetActive(false);
				nextModeButton.gameObject.SetActive(false);
				break;
			case 2:
				leaderButton.gameObject.SetActive(false);
				bagesButton.gameObject.SetActive(false);
				collectButton.gameObject.SetActive(true);
				prevModeButton.gameObject.SetActive(true);
				nextModeButton.gameObject.SetActive(true);
				break;
			case 3:
				leaderButton.gameObject.SetActive(true);
				bagesButton.gameObject.SetActive(true);
				collectButton.gameObject.SetActive(true);
				prevModeButton.gameObject.SetActive(true);
				nextModeButton.gameObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// The isNewRecord flag only decides whether the "new record" label is shown; the points text
	/// is always updated.
	/// </summary>
	public void SetRecordText(int points, bool isNewRecord = true)
	{
		recordText.text = string.Format("{0}", points);
		newRecordTextGo.SetActive(isNewRecord);
	}

	public void SetNewRecordNotify(bool value = true)
	{
		newRecordNotify.SetActive(value);
		// The sound plays only when the notice appears during gameplay; hiding it, or showing it
		// on another screen, makes no sound.
		if (value && curGuiState == GuiState.GamePlay)
		{
			SoundManager.Play("sharePhoto");
		}
	}

	public void ButtonNewRecordNotify()
	{
		SetNewRecord();
		newRecordNotify.SetActive(false);
	}

	public void ButtonShootEndlessRecord()
	{
		// The flash effect is switched on before the game manager takes the endless-mode record
		// screenshot.
		FlashLight();
		gameManager.ShootEndlessRecord();
		SoundManager.Play("sharePhoto");
	}

	public void SetNewRecord()
	{
		SetTutor(string.Empty, false);
		FadeScreen();
		// The reward badge follows NeedShareReward at the moment the window opens;
		// ButtonShareNewRecord later checks this badge, not the game manager, to decide on the
		// reward.
		shareReward.SetActive(gameManager.NeedShareReward());
		newRecord.SetActive(true);
		SoundManager.Play("shareWindow");
	}

	public void ButtonCloseNewRecord()
	{
		FadeScreen(false);
		SoundManager.Play("shareWindowClose");
		newRecord.GetComponent<Animator>().SetTrigger("exit");
	}

	public void ButtonShareNewRecord()
	{
		// Shares first, then pays the reward only if the badge was shown when the window opened,
		// then closes the window.
		screenShooter.Share(recordText.text);
		if (shareReward.activeSelf)
		{
			gameManager.SetMoney(gameManager.ShareNewRecordReward);
		}
		ButtonCloseNewRecord();
	}

	public void ButtonSetDisclaimer(bool value = true)
	{
		disclaimer.SetActive(value);
		SetTutorButtons(0);
		// Flips the sign of the shop icon's Z position on every call, for example 5 to -5 and back
		// to 5, so showing and then hiding the disclaimer puts the icon back where it started.
		shop3dIcon.localPosition = new Vector3(shop3dIcon.localPosition.x, shop3dIcon.localPosition.y, -shop3dIcon.localPosition.z);
		// Closing the disclaimer is what starts gameplay; showing it only hides the bottom
		// buttons.
		if (!value)
		{
			SoundTap();
			EventManager.GamePlay();
		}
	}

	public bool IsNewRecordActive()
	{
		return newRecord.activeSelf;
	}

	/// <summary>
	/// Sign weapons.
	/// </summary>
	public void SignWeapons(bool anim = true)
	{
		// Does nothing until the animator is initialized, so a request made earlier is dropped
		// without setting the flag.
		if (!signWeaponsAnim.isInitialized) return;
		// The sign fires once until it is cleared, and never while the weapons screen is open;
		// anim = false always sends "signNone" and resets the flag.
		if (anim && !weaponSigned && curGuiState != GuiState.Weapons)
		{
			signWeaponsAnim.SetTrigger("sign");
			weaponSigned = true;
		}
		else if (!anim)
		{
			signWeaponsAnim.SetTrigger("signNone");
			weaponSigned = false;
		}
	}

	/// <summary>
	/// Sign achivments.
	/// </summary>
	public void SignAchivments(bool anim = true)
	{
		if (!signAchivmentsAnim.isInitialized) return;
		// Same rules as SignWeapons, with the achievements screen as the one that blocks the sign.
		if (anim && !achievementSigned && curGuiState != GuiState.Achivments)
		{
			signAchivmentsAnim.SetTrigger("sign");
			achievementSigned = true;
		}
		else if (!anim)
		{
			signAchivmentsAnim.SetTrigger("signNone");
			achievementSigned = false;
		}
	}

	/// <summary>
	/// Weapons button anim.
	/// </summary>
	public void WeaponsButtonAnim(bool anim = true)
	{
		// The button animation has no screen check: "anim" fires once until an anim = false call
		// sends "none" and clears the flag.
		if (!buttonWeaponsAnim.isInitialized) return;
		if (anim && !weaponAnimated)
		{
			buttonWeaponsAnim.SetTrigger("anim");
			weaponAnimated = true;
		}
		else if (!anim)
		{
			buttonWeaponsAnim.SetTrigger("none");
			weaponAnimated = false;
		}
	}

	/// <summary>
	/// Achivments button anim.
	/// </summary>
	public void AchivmentsButtonAnim(bool anim = true)
	{
		// Same latch as WeaponsButtonAnim, for the achievements button.
		if (!buttonAchivmentsAnim.isInitialized) return;
		if (anim && !achievementAnimated)
		{
			buttonAchivmentsAnim.SetTrigger("anim");
			achievementAnimated = true;
		}
		else if (!anim)
		{
			buttonAchivmentsAnim.SetTrigger("none");
			achievementAnimated = false;
		}
	}

	public void CoinsAnim()
	{
		coinsAnim.SetTrigger("anim");
	}

	#endregion

	#region Sounds
	public void SoundTap()
	{
		SoundManager.Play("guiTap");
	}
	#endregion

	#region debug
	/// <summary>
	/// Fors debug. Reset saves & close app.
	/// </summary>
	public void ResetSave()
	{
		// The manager is looked up again here instead of using the field cached in Awake.
		var gm = FindObjectOfType<GameManager>();
		gm.ResetAllPlayerData();
		gm.SavePlayerData();
		// Application.Quit does nothing in the Unity editor, so there the reset is followed by the
		// log line and the app keeps running.
		Application.Quit();
		Debug.Log("RESET SAVES");
	}

	public void DebugNoAds()
	{
		var gm = FindObjectOfType<GameManager>();
		gm.NoAdsPurchased();
		// Passes a fixed amount to SetMoney after marking no-ads as bought.
		gm.SetMoney(279000);
	}
	#endregion

	#region Gacha

	private void CheckGacha()
	{
		// The gacha counter runs only on the main menu and is stopped on every other screen or
		// overlay.
		if (curGuiState == GuiState.Menu)
		{
			gachaControl.Init();
		}
		else
		{
			gachaControl.StopCounter();
		}
	}

	#endregion

	/// <summary>
	/// With value true the tutor object is activated first so that the trigger reaches a running
	/// animator; with value false the trigger argument is ignored, "default" is fired, and the
	/// object stays active.
	/// </summary>
	public void SetTutor(string trigger, bool value = true)
	{
		if (value)
		{
            tutorAnim.gameObject.SetActive(true);
			tutorAnim.SetTrigger(trigger);
		}
		else
		{
			tutorAnim.SetTrigger("default");
		}
	}

	public void ButtonEndlessMove(bool value)
	{
		// true moves the camera down and false moves it up; either way the next-tap tutorial hint
		// is turned off.
		if (value)
		{
			cameraControl.ButtonMoveDown();
		}
		else
		{
			cameraControl.ButtonMoveUp();
		}

		gameManager.DisableNextTapTutor();
	}

	public void SetFullTutor()
	{
		fullTutor.gameObject.SetActive(true);
	}

	public void SkipFullTutorPart()
	{
		// Sends "skip" to the full tutorial's animator, which moves it past the current part.
		fullTutor.GetComponent<Animator>().SetTrigger("skip");
	}

	/// <summary>
	/// The revive pop-up opens and closes the same way as the other pop-ups: fade in and activate,
	/// or "exit" trigger and fade out.
	/// </summary>
	public void SetPopUpRevive(bool value = true)
	{
		if (value)
		{
			FadeScreen();
			popUpReviveToReward.gameObject.SetActive(true);
		}
		else
		{
			FadeScreen(false);
			popUpReviveToReward.GetComponent<Animator>().SetTrigger("exit");
		}
	}

	#region Anim

	public void FadeScreen(bool value = true)
	{
		// Stops any fade still running, so two fades cannot write to the overlay color at the same
		// time.
		if (fadeScreenCoroutine != null)
		{
			StopCoroutine(fadeScreenCoroutine);
		}
		fadeScreenCoroutine = StartCoroutine(Fade(value));
	}

	private IEnumerator Fade(bool value)
	{
		// Alpha runs between 0 and 200 out of 255, so the overlay never goes fully black.
		var start = value ? 0 : 200;
		var end = value ? 200 : 0;
		fadeImage.enabled = true;
		if (value)
		{
			// The fading-in overlay takes raycasts, so it blocks taps on the UI behind the pop-up;
			// fading out releases taps at once instead of waiting for the fade to finish.
			fadeImage.raycastTarget = true;
		} else
		{
			fadeImage.raycastTarget = false;
		}
		var startTime = Time.time;
		// Runs for about one second. Elapsed time is the Lerp factor, so at 0.5 s a fade-in has
		// alpha 100, and a fade-out started from 200 has alpha 100 too.
		while (Time.time - startTime <= 1f)
		{
			var alpha = Mathf.Lerp(start, end, Time.time - startTime);
			// Lerp returns a float and the cast to byte drops the fraction, for example 99.7
			// becomes 99.
			fadeImage.color = new Color32(0, 0, 0, (byte)alpha);
			yield return null;
		}

		// After a fade-in the image stays enabled at the last alpha reached, which is close to
		// 200; after a fade-out it is disabled.
		if (!value)
		{
			fadeImage.enabled = false;
		}

		fadeScreenCoroutine = null;
	}

	public void SetPricing(int count, int combo = 0)
	{
		pricingCount.text = string.Format("{0}", count);
		// The combo label appears only for combos of 2 or more: combo 3 shows "x3", while 0 or 1
		// leaves it empty.
		pricingCombo.text = combo >= 2 ? string.Format("x{0}", combo) : string.Empty;
		pricingAnim.SetTrigger("enter");
	}

	public void SetTargetAttempt(int index, int points)
	{
		// Marks attempt slot index as used: its image is hidden, a score of 0 shows "x" and any
		// other score shows the number. The animator trigger is named by the index, so index 2
		// fires trigger "2".
		attemptsImages[index].enabled = false;
		var pointsString = (points == 0) ? "x" : string.Format("{0}", points);
		attemptsAnim.SetTrigger(index.ToString());
		attemptsNumbers[index].text = pointsString;
	}

	public void PrepareTargetAttemt()
	{
		foreach (var attempt in attemptsImages)
		{
			attempt.enabled = enabled;
		}

		foreach (var number in attemptsNumbers)
		{
			number.text = string.Empty;
		}
	}

	/// <summary>
	/// Hides every attempt image and clears every attempt number.
	/// </summary>
	public void ResetTargetAttempt()
	{
		foreach (var attempt in attemptsImages)
		{
			attempt.enabled = false;
		}

		foreach (var number in attemptsNumbers)
		{
			number.text = string.Empty;
		}
	}

	/// <summary>
	/// The Prepare methods switch the UI pieces of one game mode on or off, for the trees, zen,
	/// target and endless modes.
	/// </summary>
	public void PrepareTrees(bool value = true)
	{
		arrowUp.gameObject.SetActive(value);
		droneMessage.gameObject.SetActive(value);
	}

	public void PrepareZen(bool value = true)
	{
		zenCombo.gameObject.SetActive(value);
	}

	public void PrepareTarget(bool value = true)
	{
		targetChest.gameObject.SetActive(value);
	}

	public void PrepareEndless(bool value = true)
	{
		endlessPrize.gameObject.SetActive(value);
		arrowLeft.gameObject.SetActive(value);
		endlessTakeShoot.gameObject.SetActive(value);
	}

	public void SetTreesArrowUp(int value)
	{		
		// Reads the current state of layer 0, so a trigger is fired only when it would change what
		// the arrow shows.
		var arrowStateInfo = arrowUpAnim.GetCurrentAnimatorStateInfo(0);
		// 2 or more shows the number and slides the arrow in if it is not already in; 1 or a
		// negative value updates the number and slides it out if it is in; 0 changes nothing, not
		// even the text.
		if (value >= 2)
		{			
			arrowUpText.text = string.Format("{0}", value);
			if (!arrowStateInfo.IsName("enter"))
			{
				arrowUpAnim.SetTrigger("enter");
			}
		}
		else if (value != 0)
		{
			arrowUpText.text = string.Format("{0}", value);
			if (arrowStateInfo.IsName("enter"))
			{
				arrowUpAnim.SetTrigger("exit");
			}
		}
	}

	public void SetMode()
	{
		// Labels the previous and next mode buttons with the localized names of the neighbouring
		// modes for the current generator mode; a mode with no case leaves both labels as they
		// were.
		switch (gameManager.GetGeneratorMode())
		{
			case GameMode.Endless:
				prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod1");
				nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod3");
				break;
			case GameMode.Meditation:
				prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod4");
				nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod2");
				break;
			case GameMode.Trees:
				prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod2");
				nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod4");
				break;
			case GameMode.Target:
				prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod3");
				nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod1");
				break;
		}
	}

	public void SetTurnCount(int count, int combo)
	{
	}

	public void SetComboTimer(bool value = true)
	{
		// Shows the combo bar and restarts its one-second shrink from full width.
		if (value)
		{
			comboTimerAnim.SetTrigger("enter");
			// The handle is kept so SetComboTimer(false) can stop the shrink early; a second true
			// call stops the earlier shrink first.
			if (comboTimer != null)
			{
				StopCoroutine(comboTimer);
			}
			comboTimer = StartCoroutine(ComboTimerOn());;
		}
		else
		{
			// Hiding the bar stops the shrink wherever it has reached; the next true call starts
			// again from full width.
			comboTimerAnim.SetTrigger("exit");
			if (comboTimer != null)
			{
				StopCoroutine(comboTimer);
			}
		}
	}

	private IEnumerator ComboTimerOn()
	{
		var startTime = Time.time;
		// Width goes from the stored full width to 0 in about one second; for a full width of 300,
		// after 0.25 s the width is 225.
		while (Time.time - startTime <= 1f)
		{
			var newWidth = Mathf.Lerp(startWidthComboTimer, 0, Time.time - startTime);
			comboTimerRect.sizeDelta = new Vector2(newWidth, comboTimerRect.rect.height);
			yield return null;
		}

		// The loop can stop a frame short of 0, so the width is set to exactly 0 at the end.
		comboTimerRect.sizeDelta = new Vector2(0, comboTimerRect.rect.height);
	}

	public void FailTurnCount()
	{
	}

	public void ResetTurnCount()
	{
	}

	public void SetPoints(int points)
	{
	}

	public void ApplyPoints()
	{
	}

	public void ResetPoints()
	{
	}

	public void SetCoins(int coins)
	{

		// Each coin update also plays the coin animation, the burst particles and the coin sound,
		// so callers should call it only when the amount actually changes.
		coinsText.text = string.Format("{0}", coins);
		CoinsAnim();
		particlesManager.EmitSystem(boomParticles, true);

		SoundManager.Play("guiCoin");
	}

	public void SetBestNumber(int number, bool anim)
	{
		bestNumber.text = string.Format("{0}", number);
		// The "boom" trigger needs both the anim flag and an initialized animator; the text is
		// updated either way.
		if (anim && bestNumberAnim.isInitialized)
		{
			bestNumberAnim.SetTrigger("boom");
		}
	}

	public void SetBestText(string text)
	{
		bestText.text = text;
	}

	public void SetCurrentText(string text)
	{
	}

	public void SetCurrentNumber(int number, bool copy)
	{
		// A score of 0 resets the number's animation and any other score plays "boom"; the text is
		// updated in both cases.
		if (number == 0)
		{
			SetActionCurrentNumber(false);
		}
		else if (currentNumberAnim.isInitialized)
		{
			currentNumberAnim.SetTrigger("boom");
		}
		currentNumber.text = string.Format("{0}", number);
		// The copy is used only when the score drops to 0 with copy set, and it is given "0" as
		// its text.
		if (number == 0 && copy)
		{			
			currentNumberAnimCopy.text = string.Format("{0}", number);
			if (currentNumberCopyAnim.isInitialized)
			{
				currentNumberCopyAnim.SetTrigger("action");
			}
		}
	}

	public void SetActionCurrentNumber(bool value = true)
	{
		// With the animator not yet initialized neither trigger is sent.
		if (!currentNumberAnim.isInitialized) return;
		if (value)
		{
			currentNumberAnim.SetTrigger("action");
		}
		else
		{
			currentNumberAnim.SetTrigger("reset");
		}
	}

	public void SetSmile(Sprite smile)
	{
		if (!smileAnim.isInitialized) return;
		smileImage.sprite = smile;
		// Tilts each smile by a random whole number of degrees; the integer overload of
		// Random.Range excludes its upper bound, so the range is -15 to 14.
		smileImage.transform.eulerAngles = new Vector3(0, 0, Random.Range(-15, 15));
		smileAnim.SetTrigger("enter");
	}

	public void ResetSmile()
	{
		if (!smileAnim.isInitialized) return;
		smileAnim.SetTrigger("reset");
	}

	/// <summary>
	/// Opened by every handler that needs internet when none is available; ButtonConnectionInfoOk
	/// closes it.
	/// </summary>
	public void SetNoConnectionPopUp()
	{
		FadeScreen();
		popUpNoConnection.gameObject.SetActive(true);
	}

	public void ButtonConnectionInfoOk()
	{
		SoundTap();
		popUpNoConnection.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
	}

	public void SetNewVersionPopUp()
	{
		FadeScreen();
		popUpNewVersion.gameObject.SetActive(true);
	}

	public void ButtonNewVersionClose()
	{
		SoundTap();
		popUpNewVersion.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
	}

	public void ButtonNewVersionYes()
	{
		// Opens the same store link as ButtonRate, then closes the pop-up.
		Application.OpenURL(GetAppLink());
		ButtonNewVersionClose();
	}

	public void ButtonPromoCodePopUp()
	{
		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}

		// Every opening resets the pop-up to a clean input state: result hidden, input field and
		// apply button shown and usable, loading hidden.
		promoResultText.enabled = false;
		promoCodeInputField.gameObject.SetActive(true);
		promoLoading.SetActive(false);
		promoCodeApplyButtonGo.SetActive(true);
		promoCodeInputField.interactable = true;
		SoundTap();
		FadeScreen();
		popUpPromoCode.gameObject.SetActive(true);
	}

	public void ButtonPromoCodeExit()
	{
		SoundTap();
		// The promo component is told to stop waiting before the pop-up closes, so a result that
		// arrives later does not depend on the pop-up being open.
		promo.WaitResultExit();
		popUpPromoCode.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
	}

	public void ButtonPromoCodeApply()
	{
		SoundTap();
		// Only a code of exactly 10 characters is sent; anything else returns after the tap sound
		// with no message.
		if (string.IsNullOrEmpty(promoCodeInputField.text) || promoCodeInputField.text.Length != 10) return;
		// The input field and apply button are hidden and the loading indicator shown while the
		// check runs; PromoCallback ends this loading state.
		promoCodeApplyButtonGo.SetActive(false);
		promoCodeInputField.interactable = false;
		promoCodeInputField.gameObject.SetActive(false);
		promo.CheckPromoCode(promoCodeInputField.text);
		promoLoading.SetActive(true);
	}

	public void PromoCallback(PromoResult result)
	{
		promoLoading.SetActive(false);
		var message = string.Empty;
		var messageColor = Color.white;
		// A result with no case shows an empty white message.
		switch (result)
		{
			case PromoResult.Succes:
				message = LocalizationManager.Instance.GetTextByKey("pc_succes");
				messageColor = Color.green;
				break;
			case PromoResult.AlreadyUse:
				message = LocalizationManager.Instance.GetTextByKey("pc_used");
				messageColor = Color.grey;
				break;
			case PromoResult.Nothing:
				message = LocalizationManager.Instance.GetTextByKey("pc_nothing");
				messageColor = Color.red;
				break;
		}

		promoResultText.text = message;
		promoResultText.color = messageColor;
		promoResultText.enabled = true;
	} 

	private void SetStorageAlarm()
	{
		// An alarm already on screen is left alone, so repeated storage events do not restart the
		// fade.
		if (storageAlarm.activeSelf) return;
		FadeScreen();
		storageAlarm.SetActive(true);
	}

	public void ButtonCloseStorageAlarm()
	{
		FadeScreen(false);
		storageAlarm.GetComponent<Animator>().SetTrigger("exit");
	}

	public void SetWatchingVideoCD()
	{
		FadeScreen();
		popUpWatchingVideoCD.SetActive(true);
	}

	public void ButtonWatchingVideoCDOk()
	{
		SoundTap();
		popUpWatchingVideoCD.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
	}

	public void SetPause()
	{
		FadeScreen();
		popUpPause.SetActive(true);
	}

	public void ButtonPauseOk()
	{
		SoundTap();
		popUpPause.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
	}

	public void ShowDailyPrize()
	{
		// Does nothing while the prize screen is already showing, so calling this again has no
		// effect.
		if (curGuiState == GuiState.DailyPrize) return;
		dailyPrizeControl.CheckTime();
		var playerDataDay = gameManager.playerDataU4.dailyPrizeDay;
		// Shows the prize only if at least a full day has passed since the last claim and the
		// swipe tutorial is finished: 30 hours gives 1.25 days and the prize is shown, 20 hours
		// gives about 0.83 and it is not.
		if ((System.DateTime.UtcNow - (System.DateTime) gameManager.playerDataU4.dailyPrizeLastDay).TotalDays >= 1 &&
		    !gameManager.playerData.swipeTutor)
		{
			dailyPrizeControl.Init(playerDataDay, true);
			// The shop overlay is closed and the game sent to the menu before the state change, so
			// closing the prize screen returns to the menu.
			if (modalWindowOpened)
			{
				ButtonCloseGoldenShop();
			}
			if (curGuiState != GuiState.Menu)
			{
				ButtonHome();
			}
			ChangeState(GuiState.DailyPrize);
		}
	}

	public void ButtonViewDailyPrize()
	{
		if (curGuiState == GuiState.DailyPrize) return;
		// Viewing shows the day before the stored day, with false passed to Init, unlike the
		// automatic prize above.
		var playerDataDay = gameManager.playerDataU4.dailyPrizeDay - 1;
		dailyPrizeControl.Init(playerDataDay, false);
		ChangeState(GuiState.DailyPrize);
		SoundTap();
	}

	#endregion

	public void FlashLight()
	{
		flash.SetActive(true);
	}

	public void ButtonCloudSavePopUp()
	{
		if (!gameManager.IsInternetAvaliable())
		{
			SetNoConnectionPopUp();
			return;
		}

		// Every opening makes both cloud buttons usable again and clears the last result and the
		// loading indicator.
		cloudResultText.enabled = false;
		cloudLoading.SetActive(false);
		cloudDownloadButton.interactable = true;
		cloudSaveButton.interactable = true;
		SoundTap();
		FadeScreen();
		popUpCloudSave.gameObject.SetActive(true);
	}

	public void ButtonCloudSaveExit()
	{
		SoundTap();
		popUpCloudSave.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
	}

	public void ButtonCloudSaveUpload()
	{
		// Both buttons stay disabled after the request; CloudCallback does not enable them again,
		// so only reopening the pop-up does.
		cloudDownloadButton.interactable = false;
		cloudSaveButton.interactable = false;
		cloudLoading.SetActive(true);
		firebaseStorageControl.SaveInCloud();
	}

	public void ButtonCloudSaveDownload()
	{
		cloudDownloadButton.interactable = false;
		cloudSaveButton.interactable = false;
		cloudLoading.SetActive(true);
		firebaseStorageControl.DownloadFromCloud();
	}

	public void CloudCallback(CloudResult result)
	{
		cloudLoading.SetActive(false);
		var message = string.Empty;
		var messageColor = Color.white;
		switch (result)
		{
			// Saving and downloading share one success message; a result with no case shows an
			// empty white message.
			case CloudResult.Saved:
			case CloudResult.Downloaded:
				message = LocalizationManager.Instance.GetTextByKey("cs_complete");
				messageColor = Color.green;
				break;
			case CloudResult.Unavailable:
				message = LocalizationManager.Instance.GetTextByKey("cs_unavailable");
				messageColor = Color.grey;
				break;
			case CloudResult.Error:
				message = LocalizationManager.Instance.GetTextByKey("cs_error");
				messageColor = Color.red;
				break;
		}

		cloudResultText.text = message;
		cloudResultText.color = messageColor;
		cloudResultText.enabled = true;
	}

	public void CloudSaveRestorePopUp()
	{
		FadeScreen();
		popUpRestoreCloudSave.gameObject.SetActive(true);	
	}

    public void ButtonRestoreCloudSaveOk()
    {
		// Goes to the menu before restoring the cloud data, then closes the pop-up.
		ButtonHome();
        firebaseStorageControl.RestoreFromCloud();
        ButtonRestoreCloudSaveExit();
    }

    public void ButtonRestoreCloudSaveExit()
	{
		SoundTap();
		popUpRestoreCloudSave.GetComponent<Animator>().SetTrigger("exit");
		FadeScreen(false);
        // Cloud upload is allowed again whether the restore was accepted or the pop-up was just
        // closed, because ButtonRestoreCloudSaveOk also ends here.
        gameManager.playerDataU3.allowUpload = true;
	}
}
