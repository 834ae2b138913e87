/*
 * Runs the daily prize panel. Awake caches the managers, loads the DailyPrizeItems asset and binds
 * each child of allGifts to the list entry at the same position. Init paints each slot as claimed,
 * today or upcoming, and stores today's gift in curDayGiftParams. ButtonCollectGift reveals that
 * gift, then ButtonGetGift records the claim and starts either the knife exit or the coin flight
 * in CoinsParticles. Both paths end in CloseDailyPrize, which leaves the screen and resets the
 * panel, so Init must run before either button.
 */
using System;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class DailyPrizeControl : MonoBehaviour
{
    [SerializeField] private Transform allGifts;
    [SerializeField] private Animator dailyPrizeAnimator;
    [SerializeField] private Animator coinsAnimator;
    [SerializeField] private Animator weaponsAnimator;
    [SerializeField] private GameObject particlesGo;
    [SerializeField] private GameObject weaponGo;
    [SerializeField] private GameObject coinsParticlesGo;
    [SerializeField] private GameObject coinsAmountGroup;
    [SerializeField] private GameObject bgLightGo;
    [SerializeField] private GameObject buttonGet;
    [SerializeField] private GameObject buttonOk;
    [SerializeField] private GameObject dailyTextGo;
    [SerializeField] private GameObject timerGo;
    [SerializeField] private Text typeText;
    [SerializeField] private Text coinsAmountText;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Transform coinsTarget;

    private ParticleSystem coinsParticleSystem;
    private DailyPrizeItem prizeItem;
    /// <summary>
    /// Shared asset read by InitGiftsGroup and Init in the same order as the allGifts children.
    /// </summary>
    private DailyPrizeItems prizeData;
    private GameManager gameManager;
    private GuiManager guiManager;
    private ShopManager shopManager;
    /// <summary>
    /// Today's gift as set by the last Init call. A single instance is created in Awake and handed
    /// out by GetCurDayGiftType.
    /// </summary>
    private CurDayPrizeParams curDayGiftParams;
    /// <summary>
    /// Set by ButtonGetGift so repeated taps pay only once, and cleared only by ResetDailyPrize at
    /// the end of CloseDailyPrize.
    /// </summary>
    private bool alreadyGet;
    /// <summary>
    /// Time of the curve's last key, which CoinsParticles uses as the length of the coin flight.
    /// </summary>
    private float curveLength;
    /// <summary>
    /// Handle of the looped salute sound, or null while none is playing.
    /// </summary>
    private int? soundLinkSalut;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        guiManager = FindObjectOfType<GuiManager>();
        shopManager = FindObjectOfType<ShopManager>();
        curDayGiftParams = new CurDayPrizeParams();
        coinsParticleSystem = coinsParticlesGo.GetComponent<ParticleSystem>();
        // Must come before InitGiftsGroup, which indexes prizeData.
        LoadGiftsData();
        InitGiftsGroup();
        // Indexing the last key needs the curve to have at least one key.
        curveLength = curve.keys [curve.length - 1].time;
    }

    private void LoadGiftsData()
    {
        // The path is relative to a Resources folder, and Resources.Load returns null when no
        // asset is found there.
        prizeData = (DailyPrizeItems)Resources.Load("DailyPrize/DailyPrizeItems");
    }

    private void InitGiftsGroup()
    {
        // Children are matched to list entries by sibling order, so the list needs at least as
        // many entries as allGifts has children.
        int i = 0;
        foreach (Transform child in allGifts)
        {
            DailyPrizeItem newItem = prizeData[i];
            newItem.giftImage = child.Find("GiftImage").GetComponent<Image>();
            newItem.borderImage = child.Find("BorderImage").GetComponent<Image>();
            newItem.checkImage = child.Find("CheckImage").GetComponent<Image>();
            newItem.maskImage = child.Find("MaskImage").GetComponent<Image>();
            newItem.arrowImage = child.Find("ArrowImage").GetComponent<Image>();
            newItem.coinsCountText = child.Find("CoinsCountText").GetComponent<Text>();
            newItem.statusText = child.Find("StatusText").GetComponent<Text>();
            newItem.animator = newItem.borderImage.GetComponent<Animator>();
            // Glow is optional and leaves glowGo null when absent, but Init calls glowGo.SetActive
            // for knife slots, so knife slots need a Glow child.
            Transform glow = child.Find("Glow");
            if (glow != null)
                newItem.glowGo = glow.gameObject;

            ++i;
        }
    }

    public void CheckTime()
    {
        // Days truncates toward zero, so this branch runs only when the stored last claim lies at
        // least two full days after the current UTC time.
        if ((DateTime.UtcNow - (DateTime)gameManager.playerDataU4.dailyPrizeLastDay).Days <= -2)
        {
            // A date far in the past makes DailyPrizeTimer see more than a day elapsed, so the
            // prize is offered at once, starting again from slot 0.
            gameManager.playerDataU4.dailyPrizeLastDay = (JsonDateTime)new DateTime(2000, 1, 1);
            gameManager.playerDataU4.dailyPrizeDay = 0;
            shopManager.LockDailyPrizePack();
        }
    }

    /// <summary>
    /// Hides the reward visuals and clears alreadyGet so that the next claim can run.
    /// </summary>
    private void ResetDailyPrize()
    {
        particlesGo.SetActive(false);
        alreadyGet = false;
        foreach (Transform child in weaponGo.transform)
            child.gameObject.SetActive(false);
        weaponGo.SetActive(false);
    }

    /// <summary>
    /// day is the number of days already claimed. When needGift is false, the panel shows the state
    /// after claiming, with the Ok button and the timer in place of Get.
    /// </summary>
    public void Init(int day, bool needGift = true)
    {
        buttonGet.SetActive(needGift);
        buttonOk.SetActive(!needGift);
        dailyTextGo.SetActive(needGift);
        timerGo.SetActive(!needGift);

        // Example with 7 slots and day 9: day becomes 2 and round becomes 1, since the integer
        // division happens before FloorToInt. Slots 0 and 1 then show as claimed, slot 2 is today,
        // and slot 5 is labelled 1*7+5+1 = 13.
        int length = prizeData.Length;
        int claimedDays = day;
        day %= length;
        int round = Mathf.FloorToInt(claimedDays / length);
        for (int i = 0; i < length; i++)
        {
            DailyPrizeItem currentItem = prizeData[i];

            // && binds tighter than ||, so these are two cases. With needGift false, today's slot
            // also counts as claimed, the i == day branch never runs, and curDayGiftParams keeps
            // its earlier values.
            if (i < day && needGift || (i <= day && !needGift))
            {
                currentItem.checkImage.enabled = true;
                currentItem.arrowImage.color = prizeData.greenFullColor;
                currentItem.animator.enabled = false;
                currentItem.borderImage.enabled = true;
                currentItem.borderImage.color = prizeData.whiteFullColor;
                currentItem.maskImage.enabled = true;
                currentItem.statusText.enabled = true;
                currentItem.statusText.text = Singleton<LocalizationManager>.Instance.GetTextByKey("dp_claimed");
                currentItem.statusText.color = prizeData.whiteAlphaColor;
                // Knife gifts are only given in the first cycle (claimedDays below length); after
                // that a knife slot pays its moneyAmount and its glow is hidden.
                if (currentItem.type == PrizeType.Knife && claimedDays < length)
                {
                    currentItem.giftImage.sprite = currentItem.knifeSprite;
                    currentItem.coinsCountText.enabled = false;
                    currentItem.glowGo.SetActive(true);
                }
                else
                {
                    currentItem.giftImage.sprite = currentItem.moneySprite;
                    currentItem.coinsCountText.enabled = true;
                    currentItem.coinsCountText.text = string.Format("{0}", currentItem.moneyAmount);
                    currentItem.coinsCountText.color = prizeData.greenFullColor;
                    if (currentItem.type == PrizeType.Knife)
                        currentItem.glowGo.SetActive(false);
                }
            }
            else if (i == day)
            {
                currentItem.checkImage.enabled = false;
                currentItem.maskImage.enabled = false;
                currentItem.animator.enabled = true;
                currentItem.borderImage.enabled = true;
                currentItem.borderImage.color = prizeData.whiteFullColor;
                currentItem.arrowImage.color = prizeData.whiteAlphaColor;
                currentItem.statusText.enabled = true;
                currentItem.statusText.text = Singleton<LocalizationManager>.Instance.GetTextByKey("dp_td");
                currentItem.statusText.color = prizeData.whiteFullColor;
                if (currentItem.type == PrizeType.Knife && claimedDays < length)
                {
                    // Only this branch writes curDayGiftParams, and each case sets just its own
                    // field. The buttons branch on the type first, so the stale field is not read.
                    curDayGiftParams.curDayGiftType = PrizeType.Knife;
                    curDayGiftParams.knifeIndex = currentItem.knifeIndex;
                    currentItem.giftImage.sprite = currentItem.knifeSprite;
                    currentItem.coinsCountText.enabled = false;
                    currentItem.glowGo.SetActive(true);

                }
                else
                {
                    curDayGiftParams.curDayGiftType = PrizeType.Money;
                    curDayGiftParams.coinsAmount = currentItem.moneyAmount;
                    currentItem.giftImage.sprite = currentItem.moneySprite;
                    currentItem.coinsCountText.enabled = true;
                    currentItem.coinsCountText.text = string.Format("{0}", currentItem.moneyAmount);
                    currentItem.coinsCountText.color = prizeData.whiteFullColor;
                    if (currentItem.type == PrizeType.Knife)
                        currentItem.glowGo.SetActive(false);
                }
            }
            else if (i > day)
            {
                currentItem.checkImage.enabled = false;
                currentItem.maskImage.enabled = false;
                currentItem.animator.enabled = false;
                currentItem.borderImage.enabled = true;
                currentItem.arrowImage.color = prizeData.whiteAlphaColor;
                currentItem.statusText.enabled = true;
                currentItem.statusText.text = string.Format("{0} {1}", Singleton<LocalizationManager>.Instance.GetTextByKey("dp_day"), round * length + i + 1);
                currentItem.statusText.color = prizeData.whiteAlphaColor;
                if (currentItem.type == PrizeType.Knife && claimedDays < length)
                {
                    currentItem.giftImage.sprite = currentItem.knifeSprite;
                    // Upcoming knife slots get the gold border, while upcoming money slots get the
                    // faded white one.
                    currentItem.borderImage.color = prizeData.goldColorFull;
                    currentItem.coinsCountText.enabled = false;
                    currentItem.glowGo.SetActive(true);
                }
                else
                {
                    currentItem.giftImage.sprite = currentItem.moneySprite;
                    currentItem.borderImage.color = prizeData.whiteAlphaColor;
                    currentItem.coinsCountText.enabled = true;
                    currentItem.coinsCountText.text = string.Format("{0}", currentItem.moneyAmount);
                    currentItem.coinsCountText.color = prizeData.whiteFullColor;
                    if (currentItem.type == PrizeType.Knife)
                        currentItem.glowGo.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reveal step only: it plays giftExit and shows the knife model or the coin pile chosen by the
    /// last Init. Nothing is granted until ButtonGetGift.
    /// </summary>
    public void ButtonCollectGift()
    {
        guiManager.SoundTap();

        dailyPrizeAnimator.SetTrigger("giftExit");

        if (curDayGiftParams.curDayGiftType == PrizeType.Knife)
        {
            coinsAmountGroup.SetActive(false);
            bgLightGo.SetActive(false);
            typeText.text = string.Format("{0}", Singleton<LocalizationManager>.Instance.GetTextByKey("dp_newknife"));
            // Weapon children are indexed by knifeIndex minus 60, so knifeIndex 62 shows child 2
            // and plays giftKnife2. An index outside the children makes GetChild throw.
            int knifeId = (curDayGiftParams.knifeIndex - 60);
            weaponGo.transform.GetChild(knifeId).gameObject.SetActive(true);
            weaponGo.SetActive(true);
            SoundManager.Play("giftKnife" + knifeId);
        }
        else
        {
            bgLightGo.SetActive(true);
            coinsAmountGroup.SetActive(true);
            coinsAmountText.text = string.Format("{0}", curDayGiftParams.coinsAmount);
            typeText.text = string.Format("{0}", Singleton<LocalizationManager>.Instance.GetTextByKey("dp_coins"));

            // Tiers are up to 400 small, 401 to 1000 medium, and above 1000 big. For example, 750
            // plays the medium trigger and sound.
            if (curDayGiftParams.coinsAmount <= 400)
            {
                coinsAnimator.SetTrigger("small");
                SoundManager.Play("giftMoneySmall");
            }
            else if ((curDayGiftParams.coinsAmount > 400) && (curDayGiftParams.coinsAmount <= 1000))
            {
                coinsAnimator.SetTrigger("medium");
                SoundManager.Play("giftMoneyMedium");
            }
            else if ((curDayGiftParams.coinsAmount > 1000))
            {
                coinsAnimator.SetTrigger("big");
                SoundManager.Play("giftMoneyBig");
            }
        }
        // The salute loop starts only when sound is on, so soundLinkSalut can stay null, and
        // CloseDailyPrize stops it only when it is set.
        if (gameManager.playerDataU1.sound)
        {
            soundLinkSalut = SoundManager.PlayLooped("giftSalut");
        }

        particlesGo.SetActive(true);
    }

    /// <summary>
    /// Stamps the UTC claim time and advances dailyPrizeDay. DailyPrizeTimer and the next Init read
    /// these values.
    /// </summary>
    public void ButtonGetGift()
    {
        if (alreadyGet)
            return;
        alreadyGet = true;

        guiManager.SoundTap();

        gameManager.playerDataU4.dailyPrizeLastDay = (JsonDateTime)DateTime.UtcNow;
        gameManager.playerDataU4.dailyPrizeDay++;
        guiManager.FlashLight();

        if (curDayGiftParams.curDayGiftType == PrizeType.Knife)
        {
            weaponsAnimator.SetTrigger("exit");
            SoundManager.Play("giftOut");
            // The knife is recorded later in CloseDailyPrize, after the half-second wait.
            StartCoroutine(CloseDailyPrize());
        }
        else
        {
            // The coin path reaches CloseDailyPrize only after the particle flight finishes.
            StartCoroutine(CoinsParticles());
        }
    }

    /// <summary>
    /// Waits half a second, then goes home, and on to weapons for a knife. It then stops the salute
    /// loop and resets the panel, which re-enables ButtonGetGift.
    /// </summary>
    private System.Collections.IEnumerator CloseDailyPrize()
    {
        yield return new WaitForSeconds(0.5f);

        switch (curDayGiftParams.curDayGiftType)
        {
            case PrizeType.Knife:
                {
                    shopManager.SetNew(curDayGiftParams.knifeIndex);
                    Singleton<AchivmentsControl>.Instance.WinWeapon();
                    guiManager.ButtonHome();
                    guiManager.ButtonWeapons();
                    break;
                }
            case PrizeType.Money:
                {
                    guiManager.ButtonHome();
                    break;
                }
        }

        if (soundLinkSalut != null)
            SoundManager.Stop(soundLinkSalut, true);
        soundLinkSalut = null;
        ResetDailyPrize();
    }

    private System.Collections.IEnumerator CoinsParticles()
    {
        coinsParticlesGo.SetActive(true);
        SoundManager.Play("chestBoom");
        coinsAnimator.SetTrigger("exit");

        yield return new WaitForSeconds(1f);

        // The buffer is sized to maxParticles so GetParticles can copy every live particle, and
        // amount is how many it filled.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[coinsParticleSystem.main.maxParticles];
        int amount = coinsParticleSystem.GetParticles(particles);

        // Start positions are captured once so that each frame lerps from the original point
        // instead of compounding the moves.
        Vector3[] startPos = new Vector3[amount];
        for (var i = 0; i < amount; ++i)
        {
            startPos[i] = particles[i].position;
        }

        float time = Time.time;
        // The loop waits a frame before each update. Curve value 0 leaves a particle at its start
        // and 1 puts it at coinsTarget.localPosition, so 0.5 puts it halfway.
        while (Time.time - time <= curveLength)
        {
            yield return null;
            for (var i = 0; i < amount; ++i)
            {
                particles[i].position = Vector3.Lerp(startPos[i], coinsTarget.localPosition, curve.Evaluate(Time.time - time));
            }

            coinsParticleSystem.SetParticles(particles, amount);
        }
        for (var i = 0; i < amount; ++i)
        {
            // Zero alpha hides the particles at the target before SetMoney and the object is
            // switched off.
            particles[i].startColor = new Color32(255, 255, 255, 0);
        }
        coinsParticleSystem.SetParticles(particles, amount);

        gameManager.SetMoney(curDayGiftParams.coinsAmount);

        coinsParticlesGo.SetActive(false);

        // Chained as a new coroutine so the panel closes only after the coins have landed.
        StartCoroutine(CloseDailyPrize());
    }

    /// <summary>
    /// Returns the shared instance, so a later Init call changes what callers already hold.
    /// </summary>
    public CurDayPrizeParams GetCurDayGiftType()
    {
        return curDayGiftParams;
    }

    public void ButtonOk()
    {
        guiManager.ButtonHome();
        guiManager.ButtonWeapons();
    }

    /// <summary>
    /// DailyPrizeTimer calls this once at least a day has passed since the last claim.
    /// </summary>
    public void ReadyToGift()
    {
        guiManager.ButtonHome();
        guiManager.ShowDailyPrize();
    }
}

/// <summary>
/// Mutable holder for today's gift, where only the field matching curDayGiftType is meaningful.
/// </summary>
public class CurDayPrizeParams
{
    public PrizeType curDayGiftType;
    public int knifeIndex;
    public int coinsAmount;
}

/// <summary>
/// The visible fields are set in the inspector, and the hidden UI references are filled at runtime
/// by InitGiftsGroup.
/// </summary>
[Serializable]
public class DailyPrizeItem
{
    public PrizeType type;
    public Sprite knifeSprite;
    public Sprite moneySprite;
    public int moneyAmount;
    public int knifeIndex;
    [HideInInspector] public Image giftImage;
    [HideInInspector] public Image borderImage;
    [HideInInspector] public Image maskImage;
    [HideInInspector] public Image checkImage;
    [HideInInspector] public Image arrowImage;
    [HideInInspector] public Text coinsCountText;
    [HideInInspector] public Text statusText;
    [HideInInspector] public GameObject glowGo;
    [HideInInspector] public Animator animator;
}

[CreateAssetMenu(fileName = "DailyPrizeItems", menuName = "DailyPrize/DailyPrizeItems")]
public class DailyPrizeItems : ScriptableObject
{
    public Color32 whiteFullColor;
    public Color32 whiteAlphaColor;
    public Color32 greenFullColor;
    public Color32 goldColorFull;
    [SerializeField] private DailyPrizeItem[] list;

    /// <summary>
    /// Passes straight through to the array, so an out-of-range index throws.
    /// </summary>
    public DailyPrizeItem this [int index]
    {
        get {
            return list [index];
        }
        set {
            list [index] = value;
        }
    }

    public int Length
    {
        get {
            return list.Length;
        }
    }
}
