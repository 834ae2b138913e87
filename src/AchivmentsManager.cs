/*
 * Runs the achievement screen by copying saved per-achievement states from player data onto an
 * asset loaded from Resources, binding each child of a UI group to the achievement at the same
 * position, and then drawing icons, checkmarks and "new" markers from those states. Achievements
 * in the Open state are queued and shown one at a time in a reward pop-up. Claiming one pays
 * coins, marks it Rewarded and writes every state back to player data. LoadAchivmentsData has to
 * run before InitAchivments, and NewAchivment does nothing until it has. Toggle selection sets the
 * current achievement that RewardButton and DescriptionButton act on.
 */
using System.Collections;
using System.Collections.Generic;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class AchivmentsManager : MonoBehaviour
{
    [SerializeField]
    private BetterToggleGroup toggleGroup;
    [SerializeField]
    private Transform group;
    [SerializeField]
    private Button rewardButton;
    [SerializeField]
    private Text rewardText;
    [SerializeField]
    private Text popUpDiscription;
    [SerializeField]
    private Image popUpPreview;
    [SerializeField]
    private Text discription;
    [SerializeField]
    private Image preview;
    [SerializeField]
    private Image fadeImage;
    [SerializeField]
    private Animator popUpAnim;
    [SerializeField]
    private Transform popUpUnlocked;
    [SerializeField]
    private Transform popUp;
    [SerializeField]
    private Toggle rateToggle;
    [SerializeField]
    private Toggle fbToggle;
    [SerializeField]
    private Toggle instToggle;
    [SerializeField]
    private Toggle twToggle;
    [SerializeField]
    private ParticleSystem rewardParticles;
    /// <summary>
    /// Indexed by position, in the same order as the saved state list and the children of group.
    /// </summary>
    private AchivmentsItems achivmentsData;
    /// <summary>
    /// Set only by TglGroupOnChange, so it stays null until a toggle has been selected or a reward
    /// shown.
    /// </summary>
    private Achivment curAchivment;
    private GameManager gameManager;
    private GuiManager guiManager;
    private ParticlesManager particlesManager;
    /// <summary>
    /// Position in achivmentsData while InitGroup walks the children; reset before each bind so
    /// binding starts at the first entry.
    /// </summary>
    private int initIndex;
    private bool inited;
    /// <summary>
    /// Achievements waiting for the reward pop-up, filled by InitAchivments and consumed from the
    /// front by NextReward.
    /// </summary>
    private List<Achivment> notRewarded = new List<Achivment>();

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        guiManager = FindObjectOfType<GuiManager>();
        particlesManager = FindObjectOfType<ParticlesManager>();
        // Selections made by the user play a tap sound and show the description; calls from inside
        // this class pass false for one or both flags instead.
        toggleGroup.OnChange += newActive =>
        {
            TglGroupOnChange(newActive, true, true);
        };
    }

    public void LoadAchivmentsData()
    {
        achivmentsData = (AchivmentsItems)Resources.Load("Achivments/AchivmentsItems");
        var states = gameManager.playerData.achivmentStates;
        // Only as many entries as were saved are overwritten; later entries keep the state stored
        // in the asset.
        for (int i = 0; i < states.Count; i++)
        {
            achivmentsData[i].state = states[i];
        }
        initIndex = 0;
        InitGroup(group);
        inited = true;
    }

    private void SaveAchivmentsData()
    {
        var states = gameManager.playerData.achivmentStates;
        // An empty list means nothing was ever saved, so it is filled once; after that it is
        // overwritten in place by index, and an achievement the save does not hold yet is added.
        if (states.Count > 0)
        {
            for (int i = 0; i < achivmentsData.Length; i++)
            {
                if (i < states.Count)
                {
                    states[i] = achivmentsData[i].state;
                }
                else
                {
                    states.Add(achivmentsData[i].state);
                }
            }
        }
        else
        {
            for (int i = 0; i < achivmentsData.Length; i++)
            {
                states.Add(achivmentsData[i].state);
            }
        }
        gameManager.SavePlayerData();
    }

    /// <summary>
    /// Binds children in hierarchy order: the Toggle on the child, the "New" image, and the "Icon"
    /// and "Checkmark" images under "Background". If a child lacks one of these, Find returns null
    /// and the following GetComponent call throws.
    /// </summary>
    private void InitGroup(Transform group)
    {
        foreach (Transform child in group)
        {
            var achivment = achivmentsData[initIndex];
            achivment.toggle = child.GetComponent<Toggle>();
            achivment.isNewImage = child.Find("New").GetComponent<Image>();
            var background = child.Find("Background");
            achivment.stateImage = background.Find("Icon").GetComponent<Image>();
            achivment.checkImage = background.Find("Checkmark").GetComponent<Image>();
            initIndex++;
        }
    }

    /// <summary>
    /// Open achievements keep their icon and checkmark as they are and are queued. NextReward calls
    /// back here once the queue empties, so any achievement still Open is queued again and the
    /// pop-up returns until each one is claimed.
    /// </summary>
    public void InitAchivments()
    {
        for (int i = 0; i < achivmentsData.Length; i++)
        {
            var achivment = achivmentsData[i];
            switch (achivment.state)
            {
                case AchivmentState.Rewarded:
                    achivment.stateImage.sprite = achivment.imageOpened;
                    achivment.checkImage.color = achivmentsData.availableColor;
                    break;
                case AchivmentState.Open:
                    notRewarded.Add(achivment);
                    break;
                case AchivmentState.Closed:
                    achivment.checkImage.color = achivmentsData.nonAvailableColor;
                    break;
            }
            if (achivment.isNew)
            {
                achivment.isNewImage.enabled = true;
            }
            else
            {
                achivment.isNewImage.enabled = false;
            }
            if (achivment.toggle.isOn)
            {
                // Refreshes the preview and description for the toggle already on, without playing
                // a sound.
                TglGroupOnChange(achivment.toggle, false);
            }
        }
        PrepareForReward();
    }

    private void TglGroupOnChange(Toggle newActive, bool sound = true, bool description = true)
    {
        var achivment = achivmentsData.GetAchivment(newActive);
        // Copies whichever sprite the list icon shows, so the preview matches the state drawn in
        // InitAchivments.
        preview.sprite = achivment.stateImage.sprite;
        if (description)
        {
            discription.text = LocalizationManager.Instance.GetTextByKey(achivment.name);
            discription.fontStyle = achivment.descriptionFontStyle;
            discription.color = achivment.descriptionFontColor;
        }
        else
        {
            // NextReward passes false here, so the panel text stays blank while the pop-up shows
            // the achievement instead.
            discription.text = string.Empty;
        }
        curAchivment = achivment;
        if (sound)
        {
            SoundManager.Play("guiTap");
        }
    }

    /// <summary>
    /// Fades the screen and opens the pop-up only when at least one achievement is waiting, then
    /// shows the first one.
    /// </summary>
    private void PrepareForReward()
    {
        if (notRewarded.Count == 0)
        {
            return;
        }
        guiManager.FadeScreen(true);
        popUpUnlocked.gameObject.SetActive(true);
        popUp.gameObject.SetActive(true);
        NextReward();
    }

    public void NextReward()
    {
        // With nothing left, the pop-up closes, the achievements sign is cleared and the list is
        // redrawn.
        if (notRewarded.Count == 0)
        {
            guiManager.FadeScreen(false);
            popUp.gameObject.SetActive(false);
            popUpUnlocked.gameObject.SetActive(false);
            guiManager.SignAchivments(false);
            InitAchivments();
            return;
        }
        var achivment = notRewarded[0];
        // Removing the entry before it is shown makes every call advance to the next achievement.
        notRewarded.Remove(achivment);
        TglGroupOnChange(achivment.toggle, false, false);
        popUpDiscription.text = LocalizationManager.Instance.GetTextByKey(achivment.name);
        popUpPreview.sprite = achivment.imageOpened;
        rewardText.text = $"{ achivment.reward }";
        popUpAnim.SetTrigger("open");
        SoundManager.Play("guiAchOpen");
    }

    /// <summary>
    /// Claims curAchivment, which NextReward set to the achievement shown in the pop-up. The state
    /// is saved before the close animation starts. The button animation stops only when no
    /// achievement is still Open.
    /// </summary>
    public void RewardButton()
    {
        gameManager.SetMoney(curAchivment.reward);
        curAchivment.state = AchivmentState.Rewarded;
        rewardButton.interactable = false;
        SoundManager.Play("guiAchGet");
        AnalyticsManager.Instance.RewardEvent(curAchivment.name);
        SaveAchivmentsData();
        popUpAnim.SetTrigger("close");
        particlesManager.EmitCoins(rewardParticles);
        if (achivmentsData.GetAchivment(AchivmentState.Open) == null)
        {
            guiManager.AchivmentsButtonAnim(false);
        }
    }

    /// <summary>
    /// Only a Closed achievement changes, so calling NewAchivment(3) twice notifies and saves once:
    /// the first call moves it to Open, and the second sees Open and does nothing.
    /// </summary>
    public void NewAchivment(int index, bool showNotification = true)
    {
        if (!inited)
        {
            return;
        }
        var achivment = achivmentsData[index];
        if (achivment.state == AchivmentState.Closed)
        {
            achivment.state = AchivmentState.Open;
            if (showNotification)
            {
                TextNotificationManager.Instance.Add(LocalizationManager.Instance.GetTextByKey(achivment.name), true);
            }
            SoundManager.Play("guiAchive");
            SaveAchivmentsData();
            guiManager.SignAchivments(true);
            guiManager.AchivmentsButtonAnim(true);
            gameManager.SaveInCloud();
        }
    }

    /// <summary>
    /// Ramps the overlay alpha from 0 to 200 over half a second, or back down. For example, 0.25 s
    /// in gives Lerp(0, 200, 0.5) = 100.
    /// </summary>
    private IEnumerator Fade(bool fadeIn = true)
    {
        float time = Time.time;
        if (fadeIn)
        {
            fadeImage.enabled = true;
            while (Time.time - time <= .5f)
            {
                float a = Mathf.Lerp(0f, 200f, (Time.time - time) * 2f);
                fadeImage.color = new Color32(0, 0, 0, (byte)a);
                yield return null;
            }
        }
        else
        {
            while (Time.time - time <= .5f)
            {
                float a = Mathf.Lerp(200f, 0f, (Time.time - time) * 2f);
                fadeImage.color = new Color32(0, 0, 0, (byte)a);
                yield return null;
            }
            // The image is hidden only after fading out, so it does not block the screen once it
            // is transparent.
            fadeImage.enabled = false;
        }
    }

    /// <summary>
    /// Runs the rate or social-link action that matches the selected toggle and then redraws the
    /// list. Any other selection does nothing.
    /// </summary>
    public void DescriptionButton()
    {
        bool linkOpened = false;
        if (curAchivment.toggle == rateToggle)
        {
            guiManager.ButtonRate();
            linkOpened = true;
        }
        else if (curAchivment.toggle == fbToggle)
        {
            guiManager.ButtonFaceBook();
            linkOpened = true;
        }
        else if (curAchivment.toggle == twToggle)
        {
            guiManager.ButtonTwitter();
            linkOpened = true;
        }
        else if (curAchivment.toggle == instToggle)
        {
            guiManager.ButtonInstagram();
            linkOpened = true;
        }
        if (linkOpened)
        {
            InitAchivments();
        }
    }
}
