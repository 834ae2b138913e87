/*
 * Plays the particle effects of the four game modes. It switches per-mode containers and idle
 * systems on and off, and fires knife thrust or fall effects at contact points. A knife effect is
 * chosen in steps: the mode picks an effect set and a rotation, the type picks a system, and a
 * per-collider list can override that choice. Objects switched on for a while are turned off again
 * after their system's duration by the DisableSystem coroutine.
 */
using System.Collections;
using UnityEngine;

public class ParticlesManager : MonoBehaviour {
    [SerializeField] private GameObject mediationContainer, endlessContainer, treesContainer, targetContainer;
    [SerializeField, Header("Knife particles")] private ParticlesEffects mediation, endless, trees, target;
    [SerializeField, Header("Trees mode idle particles")] private ParticleSystem treesModeIdleParticles;
    [SerializeField, Header("Target mode leafs particles")] private ParticleSystem targetModeLeafsParticles;
    [SerializeField, Header("Zen combo unique particles")] private ParticleSystem zenComboUniqueParticles;

    private GameManager gameManager;
    private Coroutine disableSystemCoroutine;
    /// <summary>
    /// Fixed Euler rotations for emitted systems: rot1 for Endless, Meditation and other modes, and
    /// rot2 or rot3 by knife angle for Trees and Target.
    /// </summary>
    private Vector3 rot1 = new Vector3(-90, 194, 0);
    private Vector3 rot2 = new Vector3(180, 90, 0);
    private Vector3 rot3 = new Vector3(180, -90, 0);

    private void Start() {
        gameManager = FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// Turns every container off, then turns the one for mode on; null leaves them all off.
    /// </summary>
    public void SetContainers(GameMode? mode = null) {
        mediationContainer.SetActive(false);
        endlessContainer.SetActive(false);
        treesContainer.SetActive(false);
        targetContainer.SetActive(false);

        if (mode.HasValue) {
            switch (mode.Value) {
                case GameMode.Endless: endlessContainer.SetActive(true); break;
                case GameMode.Meditation: mediationContainer.SetActive(true); break;
                case GameMode.Trees: treesContainer.SetActive(true); break;
                case GameMode.Target: targetContainer.SetActive(true); break;
            }
        }
    }

    /// <summary>
    /// amount is used only when the effect set's play flag is false.
    /// </summary>
    public void EmitKnife(int amount, ref Vector3 pos, float rotZ, ref Collider col, ParticlesType type) {
        ParticlesEffects effects;
        Vector3 rot;

        switch (gameManager.GetGeneratorMode()) {
            case GameMode.Endless:
                rot = rot1;
                effects = endless;
                break;
            case GameMode.Meditation:
                rot = rot1;
                effects = mediation;
                break;
            case GameMode.Trees:
                // A knife z angle below 180 on the 0..360 Euler scale uses rot2; any other uses
                // rot3.
                rot = rotZ < 180 ? rot2 : rot3;
                effects = trees;
                break;
            case GameMode.Target:
                rot = rotZ < 180 ? rot2 : rot3;
                effects = target;
                break;
            default:
                rot = rot1;
                effects = mediation;
                break;
        }

        ParticleSystem system = effects.fallParticles;

        // Определяем какой эффект будет юзаться
        switch (type) {
            case ParticlesType.Thrust:
                system = effects.thrustParticles;

                // Если это режим игры target, то будем увеличивать эффект в зависимости от попытки
                if (gameManager.GetGeneratorMode() == GameMode.Target) {
                    ParticleSystem.MainModule main = system.main;
                    // The size multiplier is Attempt + 1 - 0.1 * Attempt, so attempt 2 gives 2.8.
                    // The value stays on this system's main module until it is next set.
                    main.startSizeMultiplier = gameManager.Attempt + (1 * (1 - gameManager.Attempt * 0.1f));
                } else if (gameManager.GetGeneratorMode() == GameMode.Meditation && gameManager.InZenCombo()) {
                    system = zenComboUniqueParticles;
                }

                // Определяем, относится ли текущий этап к своему листу эффектов для спавна
                if (effects.specialThrustParticles.Length > 0) {
                    foreach (SpecialParticles part in effects.specialThrustParticles) {
                        if (part.collider == col) {
                            system = part.particles;
                            break;
                        }
                    }
                }

                break;
            case ParticlesType.Fall:
                system = effects.fallParticles;

                // Определяем, относится ли текущий этап к своему листу эффектов для спавна
                if (effects.specialFallParticles.Length > 0) {
                    // The first matching entry wins; with no match, the set's fall system stays.
                    foreach (SpecialParticles part in effects.specialFallParticles) {
                        if (part.collider == col) {
                            system = part.particles;
                            break;
                        }
                    }
                }

                break;
        }

        // The one chosen system is moved to the contact point, so each emission relocates it.
        system.transform.position = pos;
        system.transform.eulerAngles = rot;

        // With play set, the whole system plays; otherwise exactly amount particles are emitted.
        if (!effects.play) {
            system.Emit(amount);
        } else {
            system.Play();
        }
    }

    /// <summary>
    /// Each call gets its own disable timer, so overlapping coin effects each switch off after
    /// their own duration.
    /// </summary>
    public void EmitCoins(ParticleSystem particles) {
        GameObject particlesGo = particles.gameObject;
        particlesGo.SetActive(true);
        StartCoroutine(DisableSystem(particles.main.duration, particlesGo));
    }

    /// <summary>
    /// With restart, the object is toggled off and on to replay, and the disable timer from the
    /// last EmitSystem call is stopped; only the latest timer is tracked.
    /// </summary>
    public void EmitSystem(GameObject system, bool restart = true) {
        if (restart) {
            system.SetActive(false);

            if (disableSystemCoroutine != null) {
                StopCoroutine(disableSystemCoroutine);
            }
        }

        system.SetActive(true);
        disableSystemCoroutine = StartCoroutine(DisableSystem(system.GetComponent<ParticleSystem>().main.duration, system));
    }

    /// <summary>
    /// Both idle systems go off first; Trees or Target then switches its own back on unless disable
    /// is set.
    /// </summary>
    public void EmitModeParticles(GameMode mode, bool disable = false) {
        treesModeIdleParticles.gameObject.SetActive(false);
        targetModeLeafsParticles.gameObject.SetActive(false);

        if (disable) {
            return;
        }

        switch (mode) {
            case GameMode.Endless: break;
            case GameMode.Meditation: break;
            case GameMode.Trees:
                treesModeIdleParticles.gameObject.SetActive(true);
                break;
            case GameMode.Target:
                targetModeLeafsParticles.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Moves the leaf system to pos before emitting five particles; the overload below emits five
    /// where the system already is.
    /// </summary>
    public void EmitTargetLeafs(ref Vector3 pos) {
        targetModeLeafsParticles.transform.position = pos;
        targetModeLeafsParticles.Emit(5);
    }

    public void EmitTargetLeafs() {
        targetModeLeafsParticles.Emit(5);
    }

    private IEnumerator DisableSystem(float t, GameObject go) {
        yield return new WaitForSeconds(t);
        go.SetActive(false);
    }
}

[System.Serializable]
class ParticlesEffects {
    public ParticleSystem thrustParticles;
    public SpecialParticles[] specialThrustParticles;
    public ParticleSystem fallParticles;
    public SpecialParticles[] specialFallParticles;
    public bool play;
}

[System.Serializable]
class SpecialParticles {
    public ParticleSystem particles;
    public Collider collider;
}
