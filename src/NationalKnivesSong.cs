/*
 * Plays the sound named by key on every knife thrust and every target hit, but only while the
 * player's music setting is on. Each event makes a separate SoundManager.Play call, and no handle
 * is kept.
 */
using UnityEngine;

public class NationalKnivesSong : MonoBehaviour
{
    [SerializeField]
    private string key;

    private GameManager gameManager;

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    void OnEnable ()
    {
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    void OnDisable ()
    {
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    private void OnKnifeTarget(ref int points)
    {
        PlaySound();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        PlaySound();
    }

    private void PlaySound()
    {
        if (gameManager.playerDataU1.music)
        {
            SoundManager.Play(key);
        }
    }
}
