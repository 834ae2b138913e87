using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// What Endless, Trees and Target use beyond the generator's pools: the floor a falling knife
    /// (or the target chest) hits, the height triggers of the surfaces thrown from, the moving
    /// target board, the chest hung over it and the prize counter it pays through.
    /// </summary>
    static void BuildModes()
    {
        Transform world = roots.Find(r => r.name == "Generator").transform;

        GameObject floor = Go("Floor", world, true, "GameOverTrigger");
        floor.transform.position = new Vector3(0, -40, 0);
        Set(Object.FindObjectOfType<SoundController>(), "grassColliders", new[] { Box(floor, Vector3.zero, new Vector3(100000, 10, 50)) });

        // The golden bag goes on a platform's first child (its model, or the moving part).
        foreach (Transform platform in world.Find("Endless")) Go("Model", platform);

        // Stuff is scenery placed in the throws' arcs (StuffControl holds its size only).
        foreach (Transform st in world.Find("EndlessStuff")) Object.DestroyImmediate(st.GetComponent<BoxCollider>());

        // A throw is forced once the knife's height trigger leaves the surface it stood on.
        foreach (Transform grp in world.Find("Trees")) Platform(grp.GetChild(0).gameObject);
        foreach (string side in new[] { "TreesTrunkLeft", "TreesTrunkRight" })
            foreach (Transform trunk in world.Find(side)) Platform(trunk.gameObject);

        foreach (Transform platform in world.Find("Target"))
        {
            Platform(platform.GetChild(0).gameObject);
            // The board's pivot is its top: CalcTargetPoints counts its bands down from there.
            GameObject board = platform.GetChild(1).gameObject;
            BoxCollider box = board.GetComponent<BoxCollider>();
            box.center = new Vector3(0, -9.45f, 0);
            box.size = new Vector3(4, 18.9f, 10);
            Anim(board, "idle", "action");
            TargetControl tc = board.AddComponent<TargetControl>();
            Set(tc, "curve", Linear(0.3f));
            Set(tc, "curveLooped", Linear(1f));
            Set(tc, "height", 40f);
            Set(tc, "minOffset", 4f);
            BuildChest(platform);
        }

        GameObject prize = Go("PrizeCost", gamePlayPanel);
        Animator pa = Anim(prize, "idle");
        pa.AddState("shoot", 0.5f, "idle").AddEvent(0.1f, "ShootParticles");
        pa.AddState("exit");
        PrizeCostControl pcc = prize.AddComponent<PrizeCostControl>();
        Set(pcc, "curve", Linear(0.5f));
        Set(pcc, "costText", Label("CostText", prize.transform));
        GameObject coins = Go("PrizeCoins", prize);
        coins.AddComponent<ParticleSystem>().Emit(5);
        Set(pcc, "coinsParticleSystem", coins);
    }

    static void Platform(GameObject go)
    {
        go.AddComponent<PlatformControl>();
    }

    /// <summary>The prize chest over the board, hung on two hinges; its parts burst out on the floor.</summary>
    static void BuildChest(Transform platform)
    {
        GameObject chest = Go("Chest", platform);
        chest.transform.localPosition = new Vector3(0, 50, 0);
        chest.AddComponent<Rigidbody>();
        Box(chest, Vector3.zero, new Vector3(6, 4, 4));
        chest.AddComponent<MeshRenderer>();
        Anim(chest, "idle", "open", "reset");
        Rigidbody left = Go("HookLeft", platform).AddComponent<Rigidbody>();
        Rigidbody right = Go("HookRight", platform).AddComponent<Rigidbody>();
        left.isKinematic = right.isKinematic = true;
        chest.AddComponent<HingeJoint>().connectedBody = left;
        chest.AddComponent<HingeJoint>().connectedBody = right;
        GameObject parts = Go("ChestParts", platform, false);
        parts.transform.localPosition = new Vector3(0, -35, 0);
        for (int i = 0; i < 3; i++)
        {
            GameObject part = Go("Part" + i, parts);
            part.transform.localPosition = new Vector3(i - 1, 0, 0);
            part.AddComponent<Rigidbody>();
            Box(part, Vector3.zero, Vector3.one);
        }
        TargetChestControl tcc = chest.AddComponent<TargetChestControl>();
        Set(tcc, "leftRig", left);
        Set(tcc, "rightRig", right);
        Set(tcc, "parts", parts);
        Set(tcc, "chestCost", 50);
        Set(tcc, "particles", Go("ChestBurst", platform).AddComponent<ParticleSystem>());
        Set(tcc, "chestParticlesGo", Go("ChestParticles", chest));
    }
}
