/*
 * Runs a chest that hangs on two hinge joints, drops when the eighth attempt hits the target, and
 * bursts into parts with a prize when it reaches a GameOverTrigger. Awake records the rest pose,
 * the hinge anchor and the part positions. OnRestart rebuilds the hinges and restores the chest;
 * it runs on enable and before a hit on an already broken chest is handled. Opening hides the
 * chest, throws its parts out and raises the prize event. Three seconds later the parts are hidden
 * and put back.
 */
using System.Collections;
using UnityEngine;

public class TargetChestControl : MonoBehaviour 
{
    [SerializeField]
    private ParticleSystem particles = null;
    [SerializeField]
    private Rigidbody leftRig = null;
    [SerializeField]
    private Rigidbody rightRig = null;
    [SerializeField]
    private GameObject parts = null;
    [SerializeField]
    private int chestCost;
    [SerializeField]
    private GameObject chestParticlesGo = null;

    private Transform thisTransform;
    private Rigidbody thisRig;
    private Animator anim;
    private GameManager gameManager;
    private Vector3 connectedAnchor;
    private new Renderer render;
    private new Collider collider;

    private Vector3 startPos;
    private Vector3 spawnPos;
    private Quaternion startRot;

    private Vector3[] partPositions;
    private bool broken;
    private bool open;

    private WaitForSeconds wait1s = new WaitForSeconds(1f);
    private WaitForSeconds wait2s = new WaitForSeconds(2f);

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        thisTransform = transform;
        thisRig = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        render = GetComponent<Renderer>();
        collider = GetComponent<Collider>();

        // The respawn point is one unit further along local z than the rest position.
        spawnPos = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z + 1.0f);

        startPos = thisTransform.localPosition;
        startRot = thisTransform.localRotation;

        // Reads the anchor from a HingeJoint that must already be on the object; OnRestart reuses
        // it for both new joints.
        connectedAnchor = GetComponent<HingeJoint>().connectedAnchor;

        partPositions = new Vector3[parts.transform.childCount];
        for(int i = 0 ; i < partPositions.Length; i++)
        {
            partPositions[i] = parts.transform.GetChild(i).localPosition;
        }
    }

    private void OnEnable()
    {
        EventManager.onKnifeTarget += OnKnifeTarget;
        EventManager.onRestart += OnRestart;

        OnRestart();
    }

    private void OnDisable()
    {
        EventManager.onKnifeTarget -= OnKnifeTarget;
        EventManager.onRestart -= OnRestart;

        ResetParts();
    }

    private void OnRestart()
    {
        if (!broken)
        {
            return;
        }

        anim.SetTrigger("reset");
        thisTransform.localRotation = startRot;
        thisTransform.localPosition = startPos;

        // The hinges are added while the chest is at its rest pose, and only then is it moved to
        // the spawn point.
        HingeJoint left = gameObject.AddComponent<HingeJoint>();
        left.connectedBody = leftRig;
        left.connectedAnchor = connectedAnchor;

        HingeJoint right = gameObject.AddComponent<HingeJoint>();
        right.connectedBody = rightRig;
        right.connectedAnchor = connectedAnchor;

        thisTransform.localPosition = spawnPos;
        thisRig.isKinematic = false;
        collider.enabled = true;
        render.enabled = true;

        broken = false;
        open = false;
        chestParticlesGo.SetActive(true);
    }

    private void OnKnifeTarget(ref int points)
    {
        if (broken)
        {
            OnRestart();
        }

        // Only the hit made when Attempt equals 8 releases the chest; every hinge is removed so it
        // falls under physics.
        if (gameManager.Attempt == 8)
        {
            foreach (HingeJoint h in GetComponents<HingeJoint>())
            {
                Destroy(h);
            }

            SoundManager.Play("targetChestFall");

            broken = true;
            anim.SetTrigger("idle");
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // A chest that is already open does not reopen on GameOverTrigger contacts; those, like
        // every other contact, play the hit sound.
        if (collision.collider.CompareTag("GameOverTrigger") && !open)
        {
            anim.SetTrigger("open");
            open = true;
            particles.Emit(20);
            thisRig.isKinematic = true;
            collider.enabled = false;
            render.enabled = false;

            float sumX = 0;

            foreach(ContactPoint cp in collision.contacts)
            {
                sumX += cp.point.x;
            }

            // Parts appear at the average x of the contact points and keep their own y and z;
            // contacts at x 1 and 3 place them at x 2.
            sumX /= collision.contacts.Length;

            parts.transform.position = new Vector3(sumX, parts.transform.position.y, parts.transform.position.z);
            parts.SetActive(true);

            chestParticlesGo.SetActive(false);

            foreach (Rigidbody rig in parts.GetComponentsInChildren<Rigidbody>())
            {
                rig.AddExplosionForce(10000f, parts.transform.position, 10f, 0f);
            }

            StartCoroutine(PartsExit());

            // The prize event takes the cost by reference, so a local copy keeps handlers from
            // changing chestCost.
            int cost = chestCost;
            EventManager.GetPrize(ref cost);
        }
        else
        {
            SoundManager.Play("chestKnifeAttack");
        }
    }

    private IEnumerator PartsExit()
    {
        // Parts tumble for two seconds, then lose their colliders for one more second before being
        // reset.
        yield return wait2s;

        foreach (Transform part in parts.transform)
        {
            part.GetComponent<Collider>().enabled = false;
        }

        yield return wait1s;

        ResetParts();
    }

    private void ResetParts()
    {
        parts.SetActive(false);

        // Relies on the child order and count of parts matching what Awake recorded.
        for (int i = 0; i < partPositions.Length; i++)
        {
            Transform part = parts.transform.GetChild(i);
            part.localPosition = partPositions[i];
            part.localRotation = Quaternion.identity;
            part.GetComponent<Collider>().enabled = true;
        }
    }
}
