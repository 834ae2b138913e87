/*
 * Shows a prize cost and flies the coin particles into a target before crediting that amount. A
 * prize event sets the text, stores the cost and triggers the shoot animation. ShootParticles then
 * starts a coroutine that waits 0.3 s, takes the live coin particles and pulls them along the
 * curve to the target. It then hides them and passes the stored cost to SetMoney. Restart, menu
 * and mode switch all trigger the exit animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PrizeCostControl : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve = null;
    [SerializeField]
    private RectTransform coinsTarget = null;
    [SerializeField]
    private ParticleSystem coinsParticleSystem = null;
    [SerializeField]
    private Text costText = null;
    
    private GameManager gameManager;
    private Animator anim;
    private float curveLenght;
    private int lastCost;

    private WaitForSeconds waits = new WaitForSeconds(0.3f);

    private void Awake()
    {
        EventManager.onGetPrize += OnGetPrize;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onMenu += OnMenu;
        EventManager.onRestart += Restart;

        curveLenght = curve.keys[curve.length - 1].time;
        gameManager = FindObjectOfType<GameManager>();
        anim = GetComponent<Animator>();
    }

    private void OnDestroy()
    {
        EventManager.onGetPrize -= OnGetPrize;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onMenu -= OnMenu;
        EventManager.onRestart -= Restart;
    }

    private void Restart()
    {
        anim.SetTrigger("exit");
    }

    private void OnMenu()
    {
        anim.SetTrigger("exit");
    }

    private void OnSwitchMode(bool next)
    {
        anim.SetTrigger("exit");
    }

    private void OnGetPrize(ref int cost)
    {
        costText.text = string.Format("{0}", cost);
        lastCost = cost;
        anim.SetTrigger("shoot");
    }

    public void ShootParticles()
    {
        StartCoroutine(CollectParticles());
    }

    private IEnumerator CollectParticles()
    {
        yield return waits;
        // The buffer is sized to the system's maximum so GetParticles can copy every live
        // particle; only the first amount entries are used.
        ParticleSystem.Particle[] coinParticles = new ParticleSystem.Particle[coinsParticleSystem.main.maxParticles];
        int amount = coinsParticleSystem.GetParticles(coinParticles);

        Vector3[] startPos = new Vector3[amount];
        for (int i = 0; i < amount; i++)
        {
            startPos[i] = coinParticles[i].position;
        }

        float time = Time.time; ;
        while(Time.time - time <= curveLenght)
        {
            // Yielding first means the first move is applied one frame after the start time is
            // taken.
            yield return null;

            for (int i = 0; i < amount; i++)
            {
                // Lerp clamps the curve value to 0..1, so particles never pass the target; each
                // particle starts from its own recorded position.
                coinParticles[i].position = Vector3.Lerp(startPos[i], coinsTarget.localPosition, curve.Evaluate(Time.time - time));
            }
            coinsParticleSystem.SetParticles(coinParticles, amount);
        }

        for (int i = 0; i < amount; i++)
        {
            // Setting alpha to zero hides the particles without removing them.
            coinParticles[i].startColor = new Color32(255, 255, 255, 0);
        }

        coinsParticleSystem.SetParticles(coinParticles, amount);

        // lastCost is read only here, when the flight ends, so the amount credited is the latest
        // stored prize cost.
        gameManager.SetMoney(lastCost);
    }
}
