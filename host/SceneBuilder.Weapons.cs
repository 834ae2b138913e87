using UnityEngine;

public static partial class SceneBuilder
{
    /// <summary>
    /// A special weapon's control and what it binds: its particles, the animator states its
    /// triggers enter (the gun's "fire" state calls Fire), the glass sword's parts and chunks.
    /// </summary>
    static void SpecialWeapon(GameObject w, string ctl)
    {
        Component c = Add(w, ctl);
        foreach (string f in new[] { "particlesMainSystem", "particlesThrustSystem", "particlesExit", "particlesEnter" })
            if (FindField(c.GetType(), f) != null) Set(c, f, Go(f, w).AddComponent<ParticleSystem>());
        foreach (string f in new[] { "particlesGo", "cartridgesParticlesGo", "particlesMainGo", "particlesFailGo", "particlesIceGo" })
            if (FindField(c.GetType(), f) != null) Set(c, f, Go(f, w, false));
        switch (ctl)
        {
            case "RocketAxeControl":
                // The spin read at the swipe is the one before the throw's torque: a right-turning
                // throw fires the rocket after this wait.
                Set(c, "startTimer", 0.3f);
                break;
            case "TucanControl":
                Anim(w, "idle", "fly", "hit", "reset");
                break;
            case "GuitarControl":
                Anim(w, "idle", "action", "reset");
                break;
            case "ChainSawControl":
                Anim(w, "idle");
                break;
            case "GunBayonetControl":
                Anim(w, "reset").AddState("fire").AddEvent(0.1f, "Fire");
                Set(c, "fireSound", "akFire");
                break;
            case "GlassSwordControl":
                Set(c, "bladeTr", w.transform.Find("Blade"));
                Set(c, "handleTr", w.transform.Find("Handle"));
                Transform chunks = Go("GlassChunks", w).transform;
                for (int k = 0; k < 3; k++)
                {
                    GameObject ch = Go("Chunk" + k, chunks);
                    ch.AddComponent<Rigidbody>().isKinematic = true;
                    Box(ch, Vector3.zero, Vector3.one);
                }
                Set(c, "glassChunksTr", chunks);
                break;
        }
    }
}
