/*
 * Calls EventManager.KnifeForced when a collider tagged HeightTrigger leaves this platform's
 * trigger. While active, it also plays the Action animation on every knife-thrust event when
 * playAnim is set.
 */
using UnityEngine;

public class PlatformControl : MonoBehaviour {

    private Animator anim;
    private GameObject thisGo;
    [SerializeField] private bool playAnim;

    /// <summary>
    /// None of these public values is used in this class.
    /// </summary>
    public float width, heightUp, heightDown;
    public bool canSpawnObstacle;
    public float selfUp, selfDown;

    private void Awake() {
        anim = GetComponent<Animator>();
        thisGo = gameObject;
    }

    private void OnEnable() {
        EventManager.onKnifeThrusted += KnifeTrusted;
    }

    private void OnDisable() {
        EventManager.onKnifeThrusted -= KnifeTrusted;
    }

    private void OnTriggerExit(Collider other) {
        if (other.CompareTag("HeightTrigger")) {
            EventManager.KnifeForced();
        }
    }

    /// <summary>
    /// Reacts to every thrust event, not just thrusts into this platform.
    /// </summary>
    private void KnifeTrusted(Vector3 pos, bool newThrust) {
        if (!thisGo.activeInHierarchy) {
            return;
        }

        if (playAnim) {
            anim.SetTrigger("Action");
        }
    }
}
