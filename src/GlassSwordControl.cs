/*
 * Swaps an intact glass sword for loose physics chunks when the game ends, and rebuilds it on
 * revive, restart, mode switch or disable. Awake caches each child of glassChunksTr in parallel
 * Rigidbody, Collider and Transform arrays, so every child needs both components. CrashSword hides
 * blade and handle and lets the chunks fall and collide. ResetSword shows blade and handle again,
 * makes the chunks kinematic, turns off their colliders and snaps them back to local origin with
 * no rotation.
 */
using UnityEngine;

public class GlassSwordControl : MonoBehaviour
{
    [SerializeField]
    private Transform bladeTr;
    [SerializeField]
    private Transform handleTr;
    [SerializeField]
    private Transform glassChunksTr;

    private Rigidbody[] rigs;
    private Collider[] colls;
    private Transform[] trs;

    private void Awake()
    {
        int childs = glassChunksTr.childCount;
        rigs = new Rigidbody[childs];
        colls = new Collider[childs];
        trs = new Transform[childs];
        for (int i = 0; i < childs; i++)
        {
            Transform child = glassChunksTr.GetChild(i);
            trs[i] = child;
            rigs[i] = child.GetComponent<Rigidbody>();
            colls[i] = child.GetComponent<Collider>();
        }
    }

    private void OnEnable()
    {
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onRestart += OnRestart;
        EventManager.onKnifeRevive += OnKnifeRevive;
    }

    private void OnDisable()
    {
        ResetSword();
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onRestart -= OnRestart;
        EventManager.onKnifeRevive -= OnKnifeRevive;
    }

    private void OnKnifeRevive()
    {
        ResetSword();
    }

    private void OnGameOver(ref Collider col)
    {
        CrashSword();
    }

    private void OnSwitchMode(bool next)
    {
        ResetSword();
    }

    private void OnRestart()
    {
        ResetSword();
    }

    private void ResetSword()
    {
        bladeTr.gameObject.SetActive(true);
        handleTr.gameObject.SetActive(true);

        for (int i = 0; i < rigs.Length; i++)
        {
            rigs[i].isKinematic = true;
            colls[i].enabled = false;
            // Restoring local zero and identity undoes whatever physics moved while the chunks
            // were non-kinematic.
            trs[i].localPosition = Vector3.zero;
            trs[i].localRotation = Quaternion.identity;
        }
    }

    private void CrashSword()
    {
        bladeTr.gameObject.SetActive(false);
        handleTr.gameObject.SetActive(false);

        for (int i = 0; i < rigs.Length; i++)
        {
            // Turning kinematic off hands the chunks to the physics engine, and the colliders are
            // enabled so they hit each other and the scene.
            rigs[i].isKinematic = false;
            colls[i].enabled = true;
        }
    }

}
