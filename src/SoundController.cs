/*
 * Turns gameplay events into sound. Awake subscribes to EventManager events and finds the
 * GameManager, and Start reads the saved sound and music flags and initializes SoundManager with
 * ten pooled sources. Handlers pick clip names from curSound, which onChangeWeapon sets from the
 * weapon index. Music is a small state machine over three looped themes (main, golden rush,
 * guitar) whose links are kept in nullable fields, with needPlayGuitarTheme remembering that
 * guitar should replace main. Ambience is one looped clip per game mode, gated by playAmbient.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    [SerializeField]
    private BoxCollider[] grassColliders;

    /// <summary>
    /// Read only in Start to decide whether the main theme starts at launch.
    /// </summary>
    private bool playMainTheme;
    /// <summary>
    /// Gates SwitchSoundMode; starts from the saved sound flag and is toggled by StopAmbientSounds.
    /// </summary>
    private bool playAmbient;
    /// <summary>
    /// True while guitar is the chosen music, so the end of golden rush resumes guitar instead of
    /// main.
    /// </summary>
    private bool needPlayGuitarTheme;
    private GameManager gameManager;
    /// <summary>
    /// Sound family of the equipped weapon; holds the enum default until ChangeWeapon maps an
    /// index, and an unmapped index leaves it unchanged.
    /// </summary>
    private WeaponsSound curSound;
    /// <summary>
    /// Links returned by SoundManager.PlayLooped; null means not playing, including when no pooled
    /// source was free.
    /// </summary>
    private int? mainThemeLink;
    private int? ambienceLink;
    private int? goldenRushThemeLink;
    private int? guitarThemeLink;

    private void Awake()
    {
        EventManager.onMenu += DisableAmbientSound;
        EventManager.onKnifeSwiped += KnifeSwipedSound;
        // The thrust and target events carry arguments these sounds ignore, so lambdas adapt them
        // to the parameterless handler.
        EventManager.onKnifeThrusted += (position,newThrust) => KnifeThrustedSound();
        EventManager.onKnifeTarget += (ref int p) => KnifeThrustedSound();
        EventManager.onGameOver += KnifeFailSound;
        // The ratio argument is dropped; only the index selects the sound family.
        EventManager.onChangeWeapon += (index, ratio) => ChangeWeapon(index);

        // Found here so Start and the handlers can read player settings and game state; Start
        // relies on it being present.
        gameManager = FindObjectOfType<GameManager>();
    }

    private void Start()
    {
        playAmbient = gameManager.playerDataU1.sound;
        playMainTheme = gameManager.playerDataU1.music;

        // Sound must be set before any Play; Play checks it and PlayLooped does not, which is why
        // the golden rush and guitar methods check the music setting themselves.
        SoundManager.Sound = gameManager.playerDataU1.sound;
        // Init builds the ten-source pool and loads the sound list; every later SoundManager call
        // needs it, so it runs before any theme starts.
        SoundManager.Init(10);

        if(playMainTheme) PlayMainTheme();
    }
	
	public void PlayMainTheme(bool play = true, bool fade = false)
	{
	    if (play)
	    {
	        // Starting only when no link is held keeps repeated calls from stacking copies of the
	        // main theme.
	        if (mainThemeLink == null) mainThemeLink = SoundManager.PlayLooped("mainTheme",needFade: fade);
	    }
	    else if (!play)
	    {
	        // Stop returns at once for a null link, so stopping when nothing plays does nothing.
	        SoundManager.Stop(mainThemeLink,fade);
            mainThemeLink = null;
	    }
    }

    public void PlayGoldenRushTheme(bool play = true, bool fade = false)
    {
        // With music off, neither rush start nor rush end touches any theme.
        if (!gameManager.playerDataU1.music) return;

        if (play)
        {
            // The guitar preference decides what the rush replaces: main is simply stopped, while
            // guitar is stopped without clearing the preference.
            if (!needPlayGuitarTheme)
            {
                PlayMainTheme(false);
            }
            else
            {
                // Passing save false keeps needPlayGuitarTheme true and main off; the guitar theme
                // comes back when the rush ends.
                PlayGuitarTheme(false, false, false);
            }

            // The start sting is a one-shot, so it follows the sound setting rather than music.
            SoundManager.Play("goldenRushStart");
            goldenRushThemeLink = SoundManager.PlayLooped("goldenRushTheme", needFade: fade);
        }
        else
        {
            SoundManager.Stop(goldenRushThemeLink, fade);
            goldenRushThemeLink = null;
            // Trace: guitar chosen (flag true), rush starts and pauses guitar with the flag kept,
            // rush ends with the flag still true, so guitar restarts without fade; otherwise main
            // returns with a fade-in.
            if (!needPlayGuitarTheme)
            {
                PlayMainTheme(true,true);
            }
            else
            {
                PlayGuitarTheme(true);
            }
        }
    }

    public void PlayGuitarTheme(bool play = true, bool fade = false,bool save = true)
    {
        if (!gameManager.playerDataU1.music) return;

        if (play)
        {
            // Main stops without fade so the two themes never loop together.
            PlayMainTheme(false);
            guitarThemeLink = SoundManager.PlayLooped("guitarTheme", needFade: fade);
            // With save false the guitar plays without being marked as the chosen music.
            needPlayGuitarTheme = save;
        }
        else
        {
            SoundManager.Stop(guitarThemeLink, fade);
            guitarThemeLink = null;
            needPlayGuitarTheme = !save;
            // Main starts after the guitar stops, unless golden rush stops it (save false) and
            // brings the guitar back after.
            if (save) PlayMainTheme();
        }
    }

    /// <summary>
    /// true stops the ambience and blocks later SwitchSoundMode calls; false only re-enables them,
    /// leaving silence until the next mode switch.
    /// </summary>
    public void StopAmbientSounds(bool value = true)
    {
        if (value)
        {
            SoundManager.Stop(ambienceLink);
            ambienceLink = null;
        }
        playAmbient = !value;
    }

    public void SwitchSoundMode(GameMode mode)
    {
        if (!playAmbient) return;
        // Stopping first keeps a single ambience loop; any other GameMode value ends with none
        // playing.
        DisableAmbientSound();
        switch (mode)
        {
            case GameMode.Endless:
                ambienceLink = SoundManager.PlayLooped("ambienceCabin");
            break;

            case GameMode.Meditation:
                ambienceLink = SoundManager.PlayLooped("ambienceZen");
            break;

            case GameMode.Trees:
                ambienceLink = SoundManager.PlayLooped("ambienceSeq");
            break;

            case GameMode.Target:
                ambienceLink = SoundManager.PlayLooped("ambienceTarget");
            break;
        }
    }

    private void DisableAmbientSound()
    {
        SoundManager.Stop(ambienceLink);
        ambienceLink = null;
    }

    /// <summary>
    /// The ref float from onKnifeSwiped is unused; the clip depends only on curSound, and nothing
    /// plays after game over.
    /// </summary>
    private void KnifeSwipedSound(ref float value)
    {
        if (gameManager.gameState == GameState.GameOver) return;

        string clip = string.Empty;
        // Several families share a clip: Light and Utility use lightUp; Middle, Glass, Snowman and
        // Tree use midUp; Heavy and Destiny use heavyUp.
        switch (curSound)
        {
            case WeaponsSound.Light:
            case WeaponsSound.Utility:clip = "lightUp";
                break;
            case WeaponsSound.Middle:
            case WeaponsSound.Glass:
            case WeaponsSound.Snowman:
            case WeaponsSound.Tree:clip = "midUp"; 
                break;
            case WeaponsSound.Heavy:
            case WeaponsSound.Destiny:clip = "heavyUp";
                break;
            case WeaponsSound.CS:clip = "csUp";
                break;
            case WeaponsSound.FF:clip = "ffUp";
                break;
            case WeaponsSound.Homa:clip = "homaUp";
                break;
            case WeaponsSound.Hot:clip = "hotUp";
                break;
            case WeaponsSound.Mine:clip = "mineUp";
                break;
            case WeaponsSound.Axe:clip = "axeUp";
                break;
            case WeaponsSound.Frozen: clip = "frozenUp";
                break;
            case WeaponsSound.Wolf: clip = "wolfUp";
                break;
            case WeaponsSound.DarkSide:clip = "darkSideUp";
                break;
            case WeaponsSound.LightSide:clip = "lightSideUp";
                break;
            case WeaponsSound.Frodo:clip = "frodoUp";
                break;
            case WeaponsSound.Wolve:clip = "wolveUp";
                break;
            case WeaponsSound.Wand:clip = "wandUp";
                break;
            case WeaponsSound.Riki:clip = "rikiUp";
                break;
            case WeaponsSound.Saw:clip = "sawUp";
                break;
            case WeaponsSound.Katana:clip = "katanaUp";
                break;
            case WeaponsSound.Ak:clip = "akUp";
                break;
            case WeaponsSound.Iceaxe:clip = "iceaxeUp";
                break;
            case WeaponsSound.Flamethrower: clip = "flamethrowerUp";
                break;
            case WeaponsSound.Tukan:clip = "tukanUp";
                break;
            case WeaponsSound.Guitar: clip = "guitarUp";
                break;
            // An unmatched family leaves clip empty; PrepareAudioClip returns null for an empty
            // name, so Play makes no sound.
            default:
                break;
        }

        SoundManager.Play(clip);

        // During a zen combo an extra goldenRushUp is layered over the weapon swipe.
        if (gameManager.InZenCombo())
        {
            SoundManager.Play("goldenRushUp");
        }
    }

    /// <summary>
    /// Shared by the thrust and target events; unlike the swipe, it still plays after game over.
    /// </summary>
    private void KnifeThrustedSound()
    {
        string clip = string.Empty;
        switch (curSound)
        {
            case WeaponsSound.Light:clip = "lightHit";
                break;
            case WeaponsSound.Middle:
            case WeaponsSound.Snowman:clip = "midHit";
                break;
            case WeaponsSound.Heavy:clip = "heavyHit";
                break;
            case WeaponsSound.CS:clip = "csHit";
                break;
            case WeaponsSound.FF:clip = "ffHit";
                break;
            case WeaponsSound.Homa:clip = "homaHit";
                break;
            case WeaponsSound.Hot:clip = "hotHit";
                break;
            case WeaponsSound.Mine:clip = "mineHit";
                break;
            case WeaponsSound.Axe:clip = "axeHit";
                break;
            case WeaponsSound.Frozen:clip = "frozenHit";
                // Random.Range with int bounds excludes 5, so values 0 to 4 give a one-in-five
                // chance of the extra after-hit clip, played just before the hit clip; Frodo and
                // Riki below work the same way.
                if (Random.Range(0, 5) == 0) SoundManager.Play("frozenAfterHit");
                break;
            case WeaponsSound.Wolf:clip = "wolfHit";
                break;
            case WeaponsSound.DarkSide:clip = "darkSideHit";
                break;
            case WeaponsSound.LightSide:clip = "lightSideHit";
                break;
            case WeaponsSound.Frodo:clip = "frodoHit";
                if (Random.Range(0, 5) == 0) SoundManager.Play("frodoAfterHit");
                break;
            case WeaponsSound.Wolve:clip = "wolveHit";
                break;
            case WeaponsSound.Wand:clip = "wandHit";
                break;
            case WeaponsSound.Riki:clip = "rikiHit";
                if (Random.Range(0, 5) == 0) SoundManager.Play("rikiAfterHit");
                break;
            case WeaponsSound.Saw:clip = "sawHit";
                break;
            case WeaponsSound.Katana:clip = "katanaHit";
                break;
            case WeaponsSound.Ak:clip = "akHit";
                break;
            case WeaponsSound.Iceaxe:clip = "iceaxeHit";
                break;
            case WeaponsSound.Flamethrower: clip = "flamethrowerHit";
                break;
            case WeaponsSound.Tukan:clip = "tukanHit";
                break;
            case WeaponsSound.Guitar: clip = "guitarHit";
                break;
            case WeaponsSound.Utility: clip = "utilityHit";
                break;
            case WeaponsSound.Destiny: clip = "destinyHit";
                break;
            case WeaponsSound.Glass: clip = "glassHit";
                break;
            case WeaponsSound.Tree: clip = "treeHit";
                break;
            default:
                break;
        }

        SoundManager.Play(clip);

        if (gameManager.InZenCombo())
        {
            SoundManager.Play("goldenRushHit");
        }
    }

    /// <summary>
    /// col comes from onGameOver; matching it against grassColliders by reference picks the grass
    /// or plain fail clip for the weapon family.
    /// </summary>
    private void KnifeFailSound(ref Collider col)
    {
        bool grass = false;
        // An empty grassColliders array means every fail uses the plain clip.
        foreach (var coll in grassColliders)
        {
            if (coll == col)
            {
                grass = true;
                break;
            }
        }

        string clip = string.Empty;
        switch (curSound)
        {
            case WeaponsSound.Light: clip = grass ? "lightFailGrass" : "lightFail";
                break;
            case WeaponsSound.Middle:clip = grass ? "midFailGrass" : "midFail";
                break;
            case WeaponsSound.Heavy:
            case WeaponsSound.Destiny:clip = grass ? "heavyFailGrass" : "heavyFail";
                break;
            case WeaponsSound.CS:clip = grass ? "csFailGrass" : "csFail";
                break;
            case WeaponsSound.FF:clip = grass ? "ffFailGrass" : "ffFail";
                break;
            case WeaponsSound.Homa:clip = grass ? "homaFailGrass" : "homaFail";
                break;
            case WeaponsSound.Hot:clip = grass ? "hotFailGrass" : "hotFail";
                break;
            case WeaponsSound.Mine:clip = grass ? "mineFailGrass" : "mineFail";
                break;
            case WeaponsSound.Axe:clip = grass ? "axeFailGrass" : "axeFail";
                break;
            case WeaponsSound.Frozen:clip = grass ? "frozenFail" : "frozenFail";
                break;
            case WeaponsSound.Wolf:clip = grass ? "ffFailGrass" : "wolfFail";
                break;
            case WeaponsSound.DarkSide:clip = grass ? "darkSideFail" : "darkSideFail";
                break;
            case WeaponsSound.LightSide:clip = grass ? "lightSideFail" : "lightSideFail";
                break;
            case WeaponsSound.Frodo:clip = grass ? "frodoFailGrass" : "frodoFail";
                break;
            case WeaponsSound.Wolve:clip = grass ? "wolveFailGrass" : "wolveFail";
                break;
            case WeaponsSound.Wand:clip = grass ? "wandFailGrass" : "wandFail";
                break;
            case WeaponsSound.Riki:clip = grass ? "rikiFailGrass" : "rikiFail";
                break;
            case WeaponsSound.Saw:clip = grass ? "sawFailGrass" : "sawFail";
                break;
            case WeaponsSound.Katana:clip = grass ? "katanaFailGrass" : "katanaFail";
                break;
            case WeaponsSound.Ak:clip = grass ? "akFailGrass" : "akFail";
                break;
            case WeaponsSound.Iceaxe:clip = grass ? "iceaxeFailGrass" : "iceaxeFail";
                break;
            case WeaponsSound.Flamethrower: clip = grass ? "flamethrowerFailGrass" : "flamethrowerFail";
                break;
            case WeaponsSound.Tukan:clip = grass ? "tukanFailGrass" : "tukanFail";
                break;
            case WeaponsSound.Guitar: clip = grass ? "guitarFailGrass" : "guitarFail";
                break;
            case WeaponsSound.Utility: clip = grass ? "utilityFailGrass" : "utilityFail";
                break;
            // Glass, Snowman and Tree have their own plain fail clips but share midFailGrass on
            // grass.
            case WeaponsSound.Glass: clip = grass ? "midFailGrass" : "glassFail";
                break;
            case WeaponsSound.Snowman:clip = grass ? "midFailGrass" : "snowmanFail";
                break;
            case WeaponsSound.Tree:clip = grass ? "midFailGrass" : "treeFail";
                break;
            default:
                break;
        }

        SoundManager.Play(clip);
    }

    /// <summary>
    /// Maps the weapon index from onChangeWeapon to a sound family: 25 gives Hot and 40 gives
    /// Frozen, many indices share Light, Middle, Heavy or Axe, and an index with no case, such as
    /// 0, keeps the previous family.
    /// </summary>
    private void ChangeWeapon(int index)
    {
        switch (index)
        {
            case 1:
            case 2:
            case 4:
            case 5:
            case 6:
            case 8:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 22:
            case 23:
            case 31:
            case 49:
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
            case 55:
            case 56:
            case 58:
            case 59:
            case 68:
            case 69:
            case 72:
            case 75:
            case 77:
            case 78:
            case 79:
            case 80:
            case 82:
            case 83:
            case 84:
            case 85:
            case 88:
            case 89:
            case 91:
            case 92:
            case 95:
            case 96:
            case 97:
            case 99:
            case 101:
                curSound = WeaponsSound.Light;
                break;
            case 3:
            case 7:
            case 9:
            case 12:
            case 20:
            case 24:
            case 32:
            case 33:
            case 35:
            case 57:
            case 71:
            case 76:
            case 87:
            case 90:
            case 93:
            case 100:
                curSound = WeaponsSound.Middle;
                break;
            case 10:
            case 21:
            case 26:
            case 34:
            case 36:
            case 70:
            case 81:
            case 86:
            case 94:
                curSound = WeaponsSound.Heavy;
                break;
            case 11:
            case 27:
            case 28:
            case 30:
            case 67:
                curSound = WeaponsSound.Axe;
                break;
            case 25:
                curSound = WeaponsSound.Hot;
                break;
            case 29:
                curSound = WeaponsSound.CS;
                break;
            case 37:
                curSound = WeaponsSound.Homa;
                break;
            case 38:
                curSound = WeaponsSound.Mine;
                break;
            case 39:
                curSound = WeaponsSound.FF;
                break;
            case 40:
                curSound = WeaponsSound.Frozen;
                break;
            case 41:
                curSound = WeaponsSound.Wolf;
                break;
            case 42:
                curSound = WeaponsSound.DarkSide;
                break;
            case 43:
                curSound = WeaponsSound.LightSide;
                break;
            case 44:
                curSound = WeaponsSound.Frodo;
                break;
            case 45:
                curSound = WeaponsSound.Wolve;
                break;
            case 46:
                curSound = WeaponsSound.Wand;
                break;
            case 47:
                curSound = WeaponsSound.Riki;
                break;
            case 48:
                curSound = WeaponsSound.Saw;
                break;
            case 60:
                curSound = WeaponsSound.Utility;
                break;
            case 61:
                curSound = WeaponsSound.Katana;
                break;
            case 62:
                curSound = WeaponsSound.Ak;
                break;
            case 63:
                curSound = WeaponsSound.Iceaxe;
                break;
            case 64:
                curSound = WeaponsSound.Flamethrower;
                break;
            case 65:
                curSound = WeaponsSound.Tukan;
                break;
            case 66:
                curSound = WeaponsSound.Guitar;
                break;
            case 102:
                curSound = WeaponsSound.Destiny;
                break;
            case 98:
                curSound = WeaponsSound.Glass;
                break;
            case 73:
                curSound = WeaponsSound.Snowman;
                break;
            case 74:
                curSound = WeaponsSound.Tree;
                break;
            default:
                break;
        }
    }
}
