/*
 * Builds the 3D side of the scene: a camera rig, the pooled objects the Generator places for the
 * endless, meditation, trees and target modes, the particle and flying-points effects, and the
 * weapon objects. Box and Platform add the colliders, and Platform puts a surface's top at its
 * object's y. Pools are created inactive under the Generator's own object and handed to it by
 * field name through Set, together with its tuning numbers. BuildWorld runs the generator and
 * effects steps itself, while Build calls BuildWeapons separately.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneBuilder
{
    // World scale (as the scripts expect): the knife is about 11 units long, a swipe is capped at
    // 50 units, Trees height is y/30, the Meditation camera looks up past y = 35.
    static readonly Vector3 MeditationCam = new Vector3(0, 25, -100);

    /// <summary>
    /// Only sets size and center. isTrigger true makes the collider report overlaps instead of
    /// blocking, as it does for coins and the height trigger.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.center = center;
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    static PlatformControl Platform(GameObject go, float width, float selfDown, float selfUp, bool obstacles = true)
    {
        // The collider below spans y from -5 to 0 (center -2.5, height 5), is width wide and 10
        // deep, which is why the top sits at the object's y.
        PlatformControl pc = go.AddComponent<PlatformControl>();
        pc.width = width;
        // heightUp and heightDown are fixed at 10 and 5 for every platform; only width, selfDown,
        // selfUp and obstacles vary per call.
        pc.heightUp = 10;
        pc.heightDown = 5;
        pc.selfDown = selfDown;
        pc.selfUp = selfUp;
        pc.canSpawnObstacle = obstacles;
        // The surface's top is at the object's y: the knife spawns at the position and sticks there.
        Box(go, new Vector3(0, -2.5f, 0), new Vector3(width, 5, 10));
        return pc;
    }

    static void BuildWorld()
    {
        // Camera on a moving rig (CameraControl moves its parent).
        GameObject rig = Go("CameraRig");
        // The rig starts at the meditation position, the same value that is given to
        // meditationPos.
        rig.transform.position = MeditationCam;
        GameObject camGo = Go("Main Camera", rig, true, "MainCamera");
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographic = true;
        // An orthographic size of 37 shows 74 units of world height.
        cam.orthographicSize = 37;
        // A near plane of -200 keeps objects on the camera's own side of its z in view, which
        // orthographic cameras allow.
        cam.nearClipPlane = -200;
        Anim(camGo, "idle", "shake", "down");
        CameraControl cc = camGo.AddComponent<CameraControl>();
        Set(cc, "curve", Linear(0.5f));
        Set(cc, "curveButtonMove", Linear(0.5f));
        Set(cc, "curveUp", Linear(0.5f));
        Set(cc, "offsetX", 20f);
        Set(cc, "offsetY", 25f);
        Set(cc, "meditationPos", MeditationCam);
        Set(cc, "endlessPos", new Vector3(20, 25, -100));
        Set(cc, "treesPos", new Vector3(0, 30, -150));
        Set(cc, "targetPos", new Vector3(0, 20, -100));

        BuildGenerator();
        BuildEffects();
    }

    static void BuildGenerator()
    {
        // FindObjectOfType returns only an active Generator, so one must exist before BuildWorld
        // runs. All the pools below become its children.
        Generator gen = UnityEngine.Object.FindObjectOfType<Generator>();
        GameObject genGo = gen.gameObject;
        Transform world = genGo.transform;

        // Endless: random platforms, stuff, obstacles, coins, background, the TV and the golden bag.
        Transform endless = Go("Endless", world, false).transform;
        for (int i = 0; i < 12; i++)
            Platform(Go("EndlessPlatform" + i, endless, false, "EndlessTop"), 12, 0, 20);
        Transform stuff = Go("EndlessStuff", world, false).transform;
        for (int i = 0; i < 4; i++)
        {
            StuffControl st = Go("Stuff" + i, stuff, false, "EndlessTop").AddComponent<StuffControl>();
            st.width = 6; st.heightUp = 5; st.heightDown = 5;
            // The collider is a 6-unit cube centered on the object, so it reaches 3 units above
            // and below it.
            Box(st.gameObject, Vector3.zero, new Vector3(6, 6, 6));
        }
        Transform obstacles = Go("EndlessObstacles", world, false).transform;
        for (int i = 0; i < 4; i++)
            Box(Go("Obstacle" + i, obstacles, false, "GameOverTrigger"), new Vector3(0, 3, 0), new Vector3(2, 6, 4));
        Transform coins = Go("EndlessCoins", world, false).transform;
        for (int i = 0; i < 4; i++)
            Box(Go("Coin" + i, coins, false, "EndlessCoins"), Vector3.zero, new Vector3(3, 3, 3), true);
        Transform bg = Go("EndlessBg", world, false).transform;
        // position is in world space and is set after parenting, which puts the backgrounds at x
        // 0, 110 and 220, at z 50.
        for (int i = 0; i < 3; i++) Go("Bg" + i, bg).transform.position = new Vector3(i * 110, 0, 50);
        Transform notRandom = Go("EndlessNotRandom", world, false).transform;
        GameObject tv = Go("EndlessTv", notRandom, false, "EndlessTop");
        Go("TvMessage", tv, false);
        // The TV reuses Platform with obstacles off, so it carries both a PlatformControl and a
        // collider, like the random platforms do.
        Platform(tv, 12, 0, 20, false);
        GameObject bag = Go("GoldenBag", world, false);
        Anim(bag, "idle", "take");
        Set(gen, "endless", endless);
        Set(gen, "endlessStuff", stuff);
        Set(gen, "endlessObstacles", obstacles);
        Set(gen, "endlessCoins", coins);
        Set(gen, "endlessBg", bg);
        Set(gen, "endlessNotRandom", notRandom);
        Set(gen, "endlessLight", Go("EndlessLight", world, false));
        Set(gen, "endlessGoldenBag", bag);
        Set(gen, "endlessTv", tv);
        Set(gen, "endlessStuffOffset", 8f);
        Set(gen, "endlessObstacleZone", 3f);
        Set(gen, "endlessObstacleRatio", 30f);
        Set(gen, "endlessCoinsRatio", 40f);
        Set(gen, "endlessModeResetDistance", 80);
        Set(gen, "endlessModeMinActivePool", 14);
        Set(gen, "endlessGoldenBagRepeat", 10);
        Set(gen, "endlessTVRepeat", 7);
        Set(gen, "endlessColor", new Color(0.5f, 0.5f, 0.6f));

        // Meditation: the one platform the knife is thrown from and sticks back into.
        Transform meditation = Go("Meditation", world, false).transform;
        for (int i = 0; i < 2; i++)
            Platform(Go("MeditationPlatform" + i, meditation, false, "Meditation"), 30, 0, 0, false);
        Set(gen, "meditation", meditation);
        Set(gen, "meditationBg", Go("MeditationBg", world, false));
        Set(gen, "meditationLight", Go("MeditationLight", world, false));
        Set(gen, "meditationColor", new Color(0.6f, 0.6f, 0.6f));

        // Trees: groups (child 0 is the spawn branch) and trunks on both sides.
        Transform trees = Go("Trees", world, false).transform;
        for (int i = 0; i < 4; i++)
        {
            GameObject grp = Go("TreesGroup" + i, trees, false, "Trees");
            GameObject branch = Go("Branch", grp, true, "TreesTrunk");
            // The branch sits 10 above its group. Its collider (center -2.5, height 5) spans y 5
            // to 10 in group space, so the branch surface is at the group's y + 10.
            branch.transform.localPosition = new Vector3(0, 10, 0);
            Box(branch, new Vector3(0, -2.5f, 0), new Vector3(10, 5, 10));
        }
        Transform left = Go("TreesTrunkLeft", world, false).transform;
        Transform right = Go("TreesTrunkRight", world, false).transform;
        for (int i = 0; i < 6; i++)
        {
            GameObject l = Go("TrunkL" + i, left, false, "TreesTrunk");
            // All six trunks on a side share the same world x, -18 or 18, and y 0.
            l.transform.position = new Vector3(-18, 0, 0);
            Box(l, Vector3.zero, new Vector3(8, 4, 10));
            GameObject r = Go("TrunkR" + i, right, false, "TreesTrunk");
            r.transform.position = new Vector3(18, 0, 0);
            Box(r, Vector3.zero, new Vector3(8, 4, 10));
        }
        GameObject flag = Go("TreesFlag", world, false);
        Go("FlagText", flag).AddComponent<TextMesh>();
        Set(gen, "trees", trees);
        // treesPoolStart is TreesGroup0, the first child created above.
        Set(gen, "treesPoolStart", trees.GetChild(0));
        Set(gen, "treesTrunkLeft", left);
        Set(gen, "treesTrunkRight", right);
        Set(gen, "treesFlag", flag);
        GameObject treesBg = Go("TreesBg", world, false);
        Set(gen, "treesBg", treesBg);
        Set(gen, "treesLight", Go("TreesLight", world, false));
        Set(gen, "treesModeGroupHeight", 90);
        Set(gen, "treesModeResetDistance", 150);
        Set(gen, "treesModeSpawnDistance", 120);
        Set(gen, "treesModeMinActivePool", 6);
        Set(gen, "treesModeTrunksOffset", 10);
        Set(gen, "treesColor", new Color(0.5f, 0.6f, 0.5f));
        Set(gen, "treesColor2", new Color(0.5f, 0.55f, 0.6f));
        Set(gen, "treesColor3", new Color(0.4f, 0.45f, 0.6f));
        Set(gen, "treesColor4", new Color(0.3f, 0.3f, 0.5f));
        treesBg.AddComponent<TreesBgControl>();
        Go("TreesAmbient", world).AddComponent<TreesBgAmbientLight>();

        // Target: child 0 is the spawn platform, child 1 the target board.
        Transform target = Go("Target", world, false).transform;
        for (int i = 0; i < 2; i++)
        {
            GameObject t = Go("TargetPlatform" + i, target, false, "Target");
            GameObject spawn = Go("Spawn", t);
            // Spawn sits 20 to the left of its platform, with its surface top at its own y, like
            // Platform's collider.
            spawn.transform.localPosition = new Vector3(-20, 0, 0);
            Box(spawn, new Vector3(0, -2.5f, 0), new Vector3(10, 5, 10));
            GameObject board = Go("Board", t, true, "Target");
            board.transform.localPosition = new Vector3(25, 20, 0);
            // The board's collider is 26 tall and centered 20 above the platform, so it spans y 7
            // to 33 in platform space.
            Box(board, Vector3.zero, new Vector3(4, 26, 10));
        }
        Set(gen, "target", target);
        Set(gen, "targetLight", Go("TargetLight", world, false));
        Set(gen, "targetColor", new Color(0.6f, 0.55f, 0.5f));
        // Menu3D is created active, unlike the mode pools.
        Set(gen, "menu", Go("Menu3D", world));
    }

    static void BuildEffects()
    {
        GameObject pm = Go("ParticlesManager");
        ParticlesManager parts = pm.AddComponent<ParticlesManager>();
        // Each container is an inactive child named after its field.
        foreach (string c in new[] { "mediationContainer", "endlessContainer", "treesContainer", "targetContainer" })
            Set(parts, c, Go(c, pm, false));

        // Flying score points: each child has a sprite, a sprite child and an animator whose intro
        // state ends with MeshPointsFinish (the point then flies to the counter).
        GameObject pc = Go("PointsControl");
        PointsControl points = pc.AddComponent<PointsControl>();
        Set(points, "curve", Linear(0.5f));
        // Points index the sprite array directly (one sprite per value).
        List<Sprite> digits = new List<Sprite>();
        // The sprites are points0 to points99, so a point value n shows pointsSprite[n]; values
        // must lie from 0 to 99.
        for (int i = 0; i < 100; i++) digits.Add(Sprite("points" + i));
        Set(points, "pointsSprite", digits);
        // Ten Point objects are made, each with a SpriteRenderer on itself and another on its Type
        // child.
        for (int i = 0; i < 10; i++)
        {
            GameObject p = Go("Point" + i, pc);
            p.AddComponent<SpriteRenderer>();
            Go("Type", p).AddComponent<SpriteRenderer>();
            Animator a = Anim(p, "idle");
            foreach (string s in new[] { "turnLeft", "turnRight", "thrust" })
                a.AddState(s, 0.4f, "wait").behaviours.Add(ScriptableObject.CreateInstance<MeshPointsFinish>());
            a.AddState("wait");
            a.AddState("fade");
            a.AddState("exit");
        }
        foreach (string t in new[] { "zenPointMovingTarget", "endlessPointMovingTarget", "treesPointMovingTarget", "targetPointMovingTarget" })
        {
            GameObject target = Go(t, pm);
            // Every moving target starts at world (0, 50, 0) under the particles manager object.
            target.transform.position = new Vector3(0, 50, 0);
            Set(points, t, target);
        }
        Set(gameManager, "pointsControl", points);
    }

    /// <summary>
    /// The 102 weapons (named like the shop items), inactive until chosen. Children: 0 Blade,
    /// 1 Handle (tag Handle), 2 HeightTrigger, 3 Trail, 4 Model, 5 golden-rush particles.
    /// </summary>
    static void BuildWeapons()
    {
        GameObject root = Go("Weapons");
        List<string> names = WeaponNames();
        // Keys are shop item names. A weapon whose name is not a key keeps only KnifeControl, and
        // the generated WeaponN names never match.
        Dictionary<string, string> special = new Dictionary<string, string>
        {
            { "RocketAxe", "RocketAxeControl" }, { "ShadowKnife", "ShadowKnifeControl" }, { "Tucan", "TucanControl" },
            { "GlassSword", "GlassSwordControl" }, { "ChainSaw", "ChainSawControl" }, { "GunBayonet", "GunBayonetControl" },
            { "Flamethrower", "FlamethrowerControl" }, { "Guitar", "GuitarControl" }, { "Destiny", "DestinyControl" },
            { "Iceaxe", "IceaxeControl" },
        };
        List<Transform> weapons = new List<Transform>();
        for (int i = 0; i < names.Count; i++)
        {
            // Index i here matches shop toggle i, since both lists come from WeaponNames in the
            // same order.
            GameObject w = Go(names[i], root, false);
            Rigidbody rb = w.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            w.AddComponent<MeshRenderer>();
            // The blade spans local y 0 to 5 and the handle (center 8, height 6) spans y 5 to 11,
            // which gives the knife its length of about 11.
            Box(Go("Blade", w), new Vector3(0, 2.5f, 0), new Vector3(1, 5, 1));
            Box(Go("Handle", w, true, "Handle"), new Vector3(0, 8, 0), new Vector3(1.2f, 6, 1.2f));
            Box(Go("HeightTrigger", w, true, "HeightTrigger"), Vector3.zero, new Vector3(2, 2, 2), true);
            Go("Trail", w).AddComponent<WeaponTrail>();
            Go("Model", w).AddComponent<MeshRenderer>();
            Go("GoldenRushParticles", w, false).AddComponent<ParticleSystem>();
            // Every weapon gets the same KnifeControl tuning; special controls are added on top of
            // it, not in its place.
            KnifeControl kc = w.AddComponent<KnifeControl>();
            Set(kc, "distanceRatio", Linear());
            Set(kc, "swipeForceDeadZone", 3f);
            Set(kc, "minTrailSwipe", 10f);
            Set(kc, "forceRatio", 5.3f);
            Set(kc, "torqueRatio", 8f);
            Set(kc, "minLeftThrustAngle", -35f);
            Set(kc, "maxLeftThrustAngle", 35f);
            Set(kc, "minRightThrustAngle", -35f);
            Set(kc, "maxRightThrustAngle", 35f);
            Set(kc, "particlesAmount", 10);
            Set(kc, "maxAngularVelocity", 20f);
            Set(kc, "curve", Linear(0.3f));
            string ctl;
            // SpecialWeapon resolves the control type by name and adds only the particle fields
            // that this type declares.
            if (special.TryGetValue(names[i], out ctl)) SpecialWeapon(w, ctl);
            weapons.Add(w.transform);
        }
        // The list order sets each weapon's index in GameManager.weapons.
        Set(gameManager, "weapons", weapons);
    }
}
