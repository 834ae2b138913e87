/*
 * Toggles two particle objects along with the component: enabling shows the ice particles and
 * hides the main ones, and disabling reverses that. The null checks in OnDisable skip references
 * that are unassigned or already destroyed.
 */
using UnityEngine;

public class IceaxeControl : MonoBehaviour
{
    [SerializeField]
    private GameObject particlesMainGo;

    [SerializeField]
    private GameObject particlesIceGo;

    GameManager gameManager;

    bool run;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();

        run = false;
    }

    private void OnEnable()
    {
        particlesMainGo.SetActive(false);
        particlesIceGo.SetActive(true);
    }

    private void OnDisable()
    {
        if (particlesMainGo != null)
        {
            particlesMainGo.SetActive(true);
        }
        if (particlesIceGo != null)
        {
            particlesIceGo.SetActive(false);
        }
    }
}
