/*
 * Settings panel switches for sound, music, drag and smile, each a boolean on
 * gameManager.playerDataU1. Every switch has its own Animator driven by triggers named on, off and
 * switch, and every flip plays guiToggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsControl : MonoBehaviour
{
    GameManager gameManager;
    [SerializeField]
    Animator soundAnimator;
    [SerializeField]
    Animator musicAnimator;
    [SerializeField]
    Animator smileAnimator;
    [SerializeField]
    Animator dragAnimator;
    SoundController soundController;
    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        soundController = FindObjectOfType<SoundController>();
    }

    private void OnEnable()
    {
        // Each animator gets the trigger matching the stored flag, so the switches show saved
        // state whenever the panel opens.
        soundAnimator.SetTrigger(gameManager.playerDataU1.sound ? "on" : "off");
        musicAnimator.SetTrigger(gameManager.playerDataU1.music ? "on" : "off");
        dragAnimator.SetTrigger(gameManager.playerDataU1.drag ? "on" : "off");
        smileAnimator.SetTrigger(gameManager.playerDataU1.smile ? "on" : "off");
    }

    public void SwitchSound()
    {
        // Each Switch method flips its flag first, so the trigger and the calls after it see the
        // new value.
        gameManager.playerDataU1.sound = !gameManager.playerDataU1.sound;
        soundAnimator.SetTrigger("switch");
        SoundManager.Sound = gameManager.playerDataU1.sound;
        // The flag is negated: turning sound off passes true.
        soundController.StopAmbientSounds(!gameManager.playerDataU1.sound);
        SoundManager.Play("guiToggle");
    }

    public void SwitchMusic()
    {
        gameManager.playerDataU1.music = !gameManager.playerDataU1.music;
        musicAnimator.SetTrigger("switch");
        // The music flag is passed for both arguments.
        soundController.PlayMainTheme(gameManager.playerDataU1.music, gameManager.playerDataU1.music);
        SoundManager.Play("guiToggle");
    }
    public void SwitchDrag()
    {
        // Drag and smile only store the flag and animate here; no other component is called.
        gameManager.playerDataU1.drag = !gameManager.playerDataU1.drag;
        dragAnimator.SetTrigger("switch");
        SoundManager.Play("guiToggle");
    }

    public void SwitchSmile()
    {
        gameManager.playerDataU1.smile = !gameManager.playerDataU1.smile;
        smileAnimator.SetTrigger("switch");
        SoundManager.Play("guiToggle");
    }
}
