/*
 * Drives one throwable knife. A touch on the knife records a start point, and lifting the finger
 * turns the swipe into an impulse and a spin on its Rigidbody. Collisions then decide whether the
 * knife sticks (thrust or target) or ends the run. Between throws the body is kinematic:
 * ThrowKnife makes it dynamic, the forced event arms collision handling, and Freeze, Restart or
 * Revive make it kinematic again. Tuning comes from the inspector and is overwritten from
 * KnifesJsonParametrs on every Restart, while scores, turns and spawns are reported through
 * EventManager.
 */
using System.Collections;
using UnityEngine;

// This script controls knife
public class KnifeControl : MonoBehaviour {
    // Movement
    private Camera mainCamera;
    /// <summary>
    /// knifeTouched is set by OnKnifeTouched and used up by ThrowKnife. knifeForced arms
    /// OnCollisionEnter. canKnifeForce gates new touches. gameOver blocks turn counting and
    /// collisions until Restart or Revive. trailStoped lets the mid-flight trail stop happen once
    /// per throw.
    /// </summary>
    private bool knifeTouched, knifeForced, canKnifeForce, gameOver, trailStoped;
    /// <summary>
    /// cursorStartPos and cursorEndPos are world-space ray origins under the touch; startPos is
    /// where Restart puts the knife back.
    /// </summary>
    private Vector3 cursorStartPos, cursorEndPos, startPos;
    /// <summary>
    /// Last camera ray under the first touch, kept so GetCursorPosition still returns something
    /// when no touch is present.
    /// </summary>
    private Ray cursorPos;

    // Movement control
    [SerializeField, Header("Control settings"), Space(10)] private AnimationCurve distanceRatio;
    /// <summary>
    /// Swipes shorter than swipeForceDeadZone are ignored; swipes longer than minTrailSwipe switch
    /// the trail on.
    /// </summary>
    [SerializeField] private float swipeForceDeadZone, minTrailSwipe;

    // Thrust
    private Quaternion startRot;
    /// <summary>
    /// Collider of the last thrust that counted as a direction change; the next thrust is compared
    /// against it.
    /// </summary>
    private Collider prevThrustCollider;
    private Coroutine vibrateCoroutine, animateCoroutine;
    private WaitForSeconds wait1s;
    /// <summary>
    /// Angle offset of the side the knife rests on; the thrust windows are shifted by minus this
    /// value.
    /// </summary>
    private float baseAngle;

    /// <summary>
    /// SetParametrs overwrites these on every Restart, apart from the right-side thrust angles,
    /// which are not in that set and keep their inspector values.
    /// </summary>
    [SerializeField, Header("Base parametrs"), Space(10)] private float forceRatio;
    [SerializeField] private float torqueRatio;
    [SerializeField, Space(10)] private float minLeftThrustAngle;
    [SerializeField] private float maxLeftThrustAngle;
    [SerializeField, Space(10)] private float minRightThrustAngle;
    [SerializeField] private float maxRightThrustAngle;
    [SerializeField, Space(10)] private int particlesAmount;
    [SerializeField, Space(10)] private float addAngle;

    [SerializeField, Header("Extra options"), Space(10)] private bool haveCabbageStalk;
    [SerializeField, Space(10)] private float minCabbageStalkAngle;
    [SerializeField] private float maxCabbageStalkAngle;
    [SerializeField] private bool vibrate;
    /// <summary>
    /// Vibration curve: time in seconds, value written straight into one Euler angle of the knife.
    /// </summary>
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// A value of 0 leaves the Rigidbody's own angular velocity cap unchanged.
    /// </summary>
    [SerializeField] private float maxAngularVelocity;
    [SerializeField] private bool animated;
    /// <summary>
    /// Upward impulse above which the close/open animation runs in Meditation mode.
    /// </summary>
    [SerializeField] private float animStep;
    [SerializeField] private bool alwaysTrail;
    /// <summary>
    /// Time of the curve's last key, which is how long Vibrate runs; it is set only when vibrate is
    /// true.
    /// </summary>
    private float curveLenght;

    // Others
    private int contactsCount;
    [Space(10)] private Vector3 vel;
    private Rigidbody thisRig;
    private Transform thisTransform;
    private Collider bladeCollider, cabbageStalkCollider;
    private ParticlesManager particlesManager;
    private GameManager gameManager;
    private WeaponTrail trail;
    private Animator anim;
    /// <summary>
    /// Spin direction of the current throw; it picks the left or right thrust angle pair.
    /// </summary>
    private Direction turnDirection;
    /// <summary>
    /// turnAngle sums the signed rotation since the throw; lastAngleZ is the z angle from the
    /// previous frame.
    /// </summary>
    private float turnAngle, lastAngleZ;

    /// <summary>
    /// Each subscription is paired with one in OnDisable. Most of these events reset the knife
    /// through Restart.
    /// </summary>
    private void OnEnable() {
        EventManager.onKnifeForced += OnKnifeForced;
        EventManager.onRestart += Restart;
        EventManager.onMenu += Restart;
        EventManager.onSwitchMode += SwitchMode;
        EventManager.onGamePlay += Restart;
        EventManager.onContinueTarget += Restart;
        EventManager.onSetWeapon += Restart;
        EventManager.onKnifeRevive += Revive;
    }

    private void OnDisable() {
        EventManager.onKnifeForced -= OnKnifeForced;
        EventManager.onRestart -= Restart;
        EventManager.onMenu -= Restart;
        EventManager.onSwitchMode -= SwitchMode;
        EventManager.onGamePlay -= Restart;
        EventManager.onContinueTarget -= Restart;
        EventManager.onSetWeapon -= Restart;
        EventManager.onKnifeRevive -= Revive;
    }

    /// <summary>
    /// Children named Blade, and CabbageStalk when haveCabbageStalk is set, must exist, or
    /// GetComponent is called on a null Find result.
    /// </summary>
    private void Awake() {
        mainCamera = Camera.main;
        thisTransform = transform;
        thisRig = thisTransform.GetComponent<Rigidbody>();
        bladeCollider = thisTransform.Find("Blade").GetComponent<Collider>();

        if (haveCabbageStalk) {
            cabbageStalkCollider = thisTransform.Find("CabbageStalk").GetComponent<Collider>();
        }

        // The initial pose serves as the Restart pose until SpawnAtPlatform or a thrust replaces
        // it.
        startPos = thisTransform.position;
        startRot = thisTransform.rotation;
        canKnifeForce = true;
        trail = thisTransform.GetComponentInChildren<WeaponTrail>();
        gameManager = FindObjectOfType<GameManager>();
        particlesManager = FindObjectOfType<ParticlesManager>();

        if (vibrate) {
            curveLenght = curve.keys[curve.length - 1].time;
        }

        if (maxAngularVelocity != 0) {
            thisRig.maxAngularVelocity = maxAngularVelocity;
        }

        wait1s = new WaitForSeconds(1);

        if (animated) {
            anim = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Packs the current tuning under the GameObject name, the same key that
    /// KnifesJsonParametrs.Get searches for.
    /// </summary>
    public KnifeParametrs GetParametrs() {
        return new KnifeParametrs(thisTransform.transform.name, forceRatio, torqueRatio, minLeftThrustAngle, maxLeftThrustAngle, particlesAmount, addAngle, minCabbageStalkAngle, maxCabbageStalkAngle);
    }

    /// <summary>
    /// Copies the JSON entry for this knife's name into the serialized fields. An unknown name
    /// yields the entry with all-zero values.
    /// </summary>
    private void SetParametrs() {
        KnifeParametrs p = KnifesJsonParametrs.Get(thisTransform.name);
        p.GetParametrs(ref forceRatio, ref torqueRatio, ref minLeftThrustAngle, ref maxLeftThrustAngle, ref particlesAmount, ref addAngle, ref minCabbageStalkAngle, ref maxCabbageStalkAngle);
    }

    private void SwitchMode(bool next) {
        Restart();
    }

    /// <summary>
    /// Physics and coroutines stop before the pose is restored, so nothing moves the knife
    /// afterwards. Flags, parameters and the animator are then reset, and the spawn position is
    /// announced.
    /// </summary>
    private void Restart() {
        trail.Deactivate();
        thisRig.isKinematic = true;

        if (vibrateCoroutine != null) {
            StopCoroutine(vibrateCoroutine);
        }

        if (animateCoroutine != null) {
            StopCoroutine(animateCoroutine);
        }

        thisTransform.rotation = startRot;
        thisTransform.position = startPos;

        knifeForced = false;
        canKnifeForce = true;
        gameOver = false;
        SetParametrs();

        if (animated && anim.isInitialized) {
            anim.SetTrigger("reset");
        }

        EventManager.KnifeSpawned(thisTransform.position);
    }

    /// <summary>
    /// Unlike Restart, this keeps the current position and rotation. Only physics, vibration and
    /// the flags are reset.
    /// </summary>
    private void Revive() {
        trail.Deactivate();
        thisRig.isKinematic = true;

        if (vibrateCoroutine != null) {
            StopCoroutine(vibrateCoroutine);
        }

        knifeForced = false;
        canKnifeForce = true;
        gameOver = false;
    }

    private void ResetBaseAngle() {
        float rot = startRot.eulerAngles.z;

        if (rot == 0) {
            baseAngle = 0;
        } else if (rot > 0) {
            baseAngle = -90;
        } else {
            baseAngle = 90;
        }
    }

    /// <summary>
    /// Polls for touch release to launch, counts full turns in flight, and fades the trail near the
    /// top of the arc.
    /// </summary>
    private void Update() {
        // Forced
        if (knifeTouched && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
            // Only a release that follows OnKnifeTouched throws, because only OnKnifeTouched sets
            // knifeTouched.
            ThrowKnife();
        }

        vel = thisRig.velocity;
        // In flight after a swipe, the z rotation is summed and each full turn is reported once.
        if (!thisRig.isKinematic && !gameOver) {
            // Euler z wraps at 360, so the raw step is folded into -180..180. Example: lastAngleZ
            // 350 and z 10 give delta -340, which counts as +20.
            float delta = thisTransform.eulerAngles.z - lastAngleZ;
            lastAngleZ += delta;
            turnAngle += delta > 180 ? delta - 360 : delta < -180 ? delta + 360 : delta;
            // A full turn in either direction raises KnifeTurned and keeps the remainder, so 365
            // becomes 5 and the next 360 is counted again.
            if (turnAngle >= 360 || turnAngle <= -360) {
                turnAngle %= 360;
                EventManager.KnifeTurned();
            }
        }
        // Once the knife is forced, the trail is stopped a single time when vertical speed falls
        // inside ±20, near the top of the flight, unless alwaysTrail is set.
        if (knifeForced && !trailStoped && !alwaysTrail && vel.y < 20 && vel.y > -20) {
            trail.StopSmoothly(0.1f);
            trailStoped = true;
        }
    }

    /// <summary>
    /// The swipe vector from touch start to release gives the impulse direction. Its length, capped
    /// at 50, scales both the impulse and the spin.
    /// </summary>
    private void ThrowKnife() {
        knifeTouched = false;
        cursorEndPos = GetCursorPosition();
        Vector3 difference = cursorEndPos - cursorStartPos;
        difference.z = 0;
        float swipeForce = Mathf.Clamp(difference.magnitude, 0, 50);

        // Skip small swipes
        if (swipeForce < swipeForceDeadZone) {
            return;
        }

        // Example: a 25-unit swipe gives normalized 0.5 and an impulse of difference *
        // distanceRatio(0.5) * forceRatio.
        float normalized = Mathf.InverseLerp(0, 50, swipeForce);
        Vector3 finalForce = difference * distanceRatio.Evaluate(normalized) * forceRatio;

        // First Force
        if (gameManager.playerData.firstSwipeKnife) {
            // In the first-swipe tutorial the swipe is used up without effect until the drag is
            // complete. After that it uses a fixed upward impulse of 90 and a swipe strength of
            // 35.
            if (!gameManager.CompleteDrag) {
                return;
            }

            finalForce = new Vector3(0, 90, 0);
            swipeForce = 35;
        }

        // The body becomes dynamic, and turn tracking restarts from the current angle before any
        // force is applied.
        thisRig.isKinematic = false;
        turnAngle = 0;
        lastAngleZ = thisTransform.eulerAngles.z;
        thisRig.AddForce(finalForce, ForceMode.Impulse);

        // Direction.Left = 0, Direction.Right = 1
        int dir = difference.x > 0 ? -1 : 1;
        // A rightward swipe (x > 0) gives negative z torque and Direction.Right; any other swipe
        // gives positive torque and Direction.Left.
        turnDirection = dir > 0 ? Direction.Left : Direction.Right;
        // Example: swipeForce 20 with torqueRatio 2 gives a z torque of 40, negated for a
        // rightward swipe.
        thisRig.AddTorque(0, 0, dir * swipeForce * torqueRatio, ForceMode.Force);

        // finalForce.y is passed by reference, so any change a listener makes is what the
        // animation check below reads.
        EventManager.KnifeSwiped(ref finalForce.y);

        if (swipeForce > minTrailSwipe) {
            trail.Activate();
            trailStoped = false;
        }

        // contactsCount counts valid-angle hits by non-blade colliders; it restarts at zero for
        // every throw.
        contactsCount = 0;

        if (finalForce.y > animStep && animated && gameManager.GetGeneratorMode() == GameMode.Meditation) {
            animateCoroutine = StartCoroutine(Animate());
        }
    }

    /// <summary>
    /// Places the knife on a platform and makes that pose the Restart pose. The platform's collider
    /// becomes prevThrustCollider, so a first thrust into that same collider is not a direction
    /// change.
    /// </summary>
    public void SpawnAtPlatform(Transform tr, float rotZ) {
        SetStartPos(tr.position);
        SetStartRot(rotZ);
        prevThrustCollider = tr.GetComponent<Collider>();
        thisTransform.position = startPos;
        thisTransform.rotation = startRot;
        thisTransform.gameObject.SetActive(true);
        trail.Init();
    }

    private void SetStartPos(Vector3 pos) {
        startPos = pos;
    }

    private void SetStartRot(float rot) {
        // Keeps the x angle, sets y to -20 only when rot is 0, and sets z to rot + addAngle;
        // baseAngle takes rot without addAngle.
        startRot.eulerAngles = new Vector3(startRot.eulerAngles.x, rot == 0 ? -20 : 0, rot + addAngle);
        baseAngle = rot;
    }

    private void SetBaseAngle(float rot) {
        baseAngle = rot;
    }

    /// <summary>
    /// With no touch present, this returns the origin of the last stored ray, or of the default ray
    /// before any touch.
    /// </summary>
    private Vector3 GetCursorPosition() {
        if (Input.touchCount > 0) {
            cursorPos = mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
        }

        return cursorPos.origin;
    }

    /// <summary>
    /// Ignored once the knife is forced, until Freeze, Restart or Revive re-arms it.
    /// </summary>
    public void OnKnifeTouched() {
        if (!canKnifeForce) {
            return;
        }

        cursorStartPos = GetCursorPosition();
        knifeTouched = true;
    }

    /// <summary>
    /// Ignored while the knife rests kinematic, so only a flying knife is armed. Arming also blocks
    /// new touches until it lands.
    /// </summary>
    private void OnKnifeForced() {
        if (thisRig.isKinematic) {
            return;
        }

        knifeForced = true;
        canKnifeForce = false;
    }

    /// <summary>
    /// After this, gameOver blocks further collisions and turn counting.
    /// </summary>
    private void GameOver(ref Collider col, ref Vector3 point) {
        EmitParticles(ref point, ref col, ParticlesType.Fall);
        trail.StopSmoothly(0.01f);
        EventManager.GameOver(ref col);
        knifeForced = false;
        gameOver = true;
    }

    /// <summary>
    /// reset defaults to true, which lets the next swipe start straight away.
    /// </summary>
    private void Freeze(ref Collider col, ref Vector3 point, bool reset = true) {
        EmitParticles(ref point, ref col, ParticlesType.Thrust);
        trail.StopSmoothly(0.5f);
        thisRig.isKinematic = true;
        knifeForced = false;
        canKnifeForce = reset;

        KnifeVibrate();
    }

    private void EmitParticles(ref Vector3 point, ref Collider col, ParticlesType type) {
        particlesManager.EmitKnife(particlesAmount, ref point, thisTransform.eulerAngles.z, ref col, type);
    }

    /// <summary>
    /// Reacts only to the first contact point, and only while the knife is armed.
    /// </summary>
    private void OnCollisionEnter(Collision collision) {
        if (!knifeForced || gameOver) {
            return;
        }

        ContactPoint contact = collision.contacts[0];
        Vector3 contactPos = contact.point;
        Collider thisCol = contact.thisCollider;
        Collider contactCollider = collision.collider;
        Transform contactTransform = contactCollider.transform;

        // Contacts with these tags neither stick the knife nor end the run.
        if (contactTransform.CompareTag("Leafs") || contactTransform.CompareTag("Bee") || contactTransform.CompareTag("Drone") || contactTransform.CompareTag("DroneChest")) {
            return;
        }

        // Hitting a GameOverTrigger, or touching anything with the Handle-tagged collider, ends
        // the run regardless of angle.
        if (contactTransform.CompareTag("GameOverTrigger") || thisCol.CompareTag("Handle")) {
            GameOver(ref contactCollider, ref contactPos);
            return;
        }

        float knifeAngle = thisTransform.rotation.eulerAngles.z;
        // Maps 0..360 to -180..180, so 350 becomes -10 and the windows can use signed bounds.
        knifeAngle = knifeAngle > 180 ? knifeAngle - 360 : knifeAngle;
        float maxAngle = turnDirection == Direction.Left ? maxLeftThrustAngle : maxRightThrustAngle;
        float minAngle = turnDirection == Direction.Left ? minLeftThrustAngle : minRightThrustAngle;

        // A thrust needs a non-Target object and an angle strictly inside (min - baseAngle, max -
        // baseAngle), or inside the stalk window. Example: min -30, max 30 and baseAngle 90 accept
        // angles between -120 and -60.
        bool thrust = ((knifeAngle < (maxAngle - baseAngle) && knifeAngle > (minAngle - baseAngle)) || (haveCabbageStalk && knifeAngle < (maxCabbageStalkAngle - baseAngle) && knifeAngle > (minCabbageStalkAngle - baseAngle))) &&
                       !contactTransform.CompareTag("Target");

        // Target hits use the same windows shifted by +90 and require the Target tag, so thrust
        // and target can never both be true.
        bool target = ((knifeAngle < (maxAngle + 90) && knifeAngle > (minAngle + 90)) || (haveCabbageStalk && knifeAngle < (maxCabbageStalkAngle + 90) && knifeAngle > (minCabbageStalkAngle + 90))) &&
                       contactTransform.CompareTag("Target");

        // A non-blade, non-stalk collider is tolerated while contactsCount is 0 or 1 and the angle
        // is valid. A third such hit, or any such hit at an invalid angle, ends the run.
        if (bladeCollider != thisCol && cabbageStalkCollider != thisCol) {
            if (contactsCount <= 1) {
                if (thrust || target) {
                    contactsCount++;
                    return;
                }
            }

            GameOver(ref contactCollider, ref contactPos);
            return;
        }

        if (thrust) {
            Freeze(ref contactCollider, ref contactPos);

            // New rest point: with baseAngle 0 it is the struck object's position; otherwise it is
            // the struck object's x at the knife's current height, with z set to 0.
            Vector3 p = baseAngle == 0 ? contactTransform.position : new Vector3(contactTransform.position.x, thisTransform.position.y, 0);

            SetStartPos(p);
            // The sign is negated: in Trees the knife now sits in a trunk on one side, turned as
            // it stuck, so a respawn keeps that turn and the next throw must reach the other side.
            SetStartRot(-baseAngle);

            bool changeDirection = true;

            // The thrust changes direction only for a different collider that lies further right
            // than the previous one, and only then does it become the new reference.
            if (contactCollider == prevThrustCollider || !CheckThrustColliderPosition(ref contactTransform)) {
                changeDirection = false;
            } else {
                prevThrustCollider = contactCollider;
            }

            EventManager.NewThrust(ref contactCollider, changeDirection);
            EventManager.KnifeThrusted(thisTransform.position, changeDirection);
        } else if (target) {
            Freeze(ref contactCollider, ref contactPos);

            int points = CalcTargetPoints(contactPos.y, contactTransform.position.y);
            EventManager.KnifeTarget(ref points);
        } else {
            GameOver(ref contactCollider, ref contactPos);
        }
    }

    /// <summary>
    /// Scores by the distance d = targetPosY - contactPosY in bands of 2.1. d in (8.4, 10.5) gives
    /// 4; (6.3, 8.4) or (10.5, 12.6) gives 3; (4.2, 6.3) or (12.6, 14.7) gives 2; anything else,
    /// including band edges, gives 1. Example: target at 20 and contact at 11 give d = 9, which
    /// scores 4.
    /// </summary>
    private int CalcTargetPoints(float contactPosY, float targetPosY) {
        int targetPoints = 1;
        float bandHeight = 2.1f;
        targetPosY -= bandHeight;

        if ((contactPosY < targetPosY - bandHeight && contactPosY > targetPosY - 2 * bandHeight) || (contactPosY < targetPosY - 5 * bandHeight && contactPosY > targetPosY - 6 * bandHeight)) {
            targetPoints = 2;
        } else if ((contactPosY < targetPosY - 2 * bandHeight && contactPosY > targetPosY - 3 * bandHeight) || (contactPosY < targetPosY - 4 * bandHeight && contactPosY > targetPosY - 5 * bandHeight)) {
            targetPoints = 3;
        } else if (contactPosY < targetPosY - 3 * bandHeight && contactPosY > targetPosY - 4 * bandHeight) {
            targetPoints = 4;
        }

        return targetPoints;
    }

    /// <summary>
    /// Knives with a cabbage stalk never vibrate.
    /// </summary>
    private void KnifeVibrate() {
        if (!vibrate || haveCabbageStalk) {
            return;
        }

        vibrateCoroutine = StartCoroutine(Vibrate());
    }

    /// <summary>
    /// Each frame for curveLenght seconds, this overwrites one Euler axis of the stuck knife with
    /// the curve value.
    /// </summary>
    private IEnumerator Vibrate() {
        float t = Time.time;
        GameMode mode = gameManager.GetGeneratorMode();
        bool axisX = true;

        // Endless and Meditation wobble around x, Trees and Target around y; any other mode keeps
        // the x default.
        switch (mode) {
            case GameMode.Endless:
            case GameMode.Meditation:
                axisX = true;
                break;
            case GameMode.Trees:
            case GameMode.Target:
                axisX = false;
                break;
        }

        while (Time.time - t <= curveLenght) {
            float newValue = curve.Evaluate(Time.time - t);

            if (axisX) {
                thisTransform.eulerAngles = new Vector3(newValue, thisTransform.eulerAngles.y, thisTransform.eulerAngles.z);
            } else {
                thisTransform.eulerAngles = new Vector3(thisTransform.eulerAngles.x, newValue, thisTransform.eulerAngles.z);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Closes the knife right after launch, waits at least one second and then until upward speed
    /// is gone, and reopens it near the top of the flight.
    /// </summary>
    private IEnumerator Animate() {
        trail.Deactivate();
        anim.SetTrigger("close");
        yield return wait1s;

        while (thisRig.velocity.y > 0) {
            yield return null;
        }

        anim.SetTrigger("open");
    }

    /// <summary>
    /// Returns true only when a previous collider exists and the given one lies further right; with
    /// no previous collider it returns false.
    /// </summary>
    private bool CheckThrustColliderPosition(ref Transform colliderTransfrom) {
        if (prevThrustCollider != null) {
            return (colliderTransfrom.position.x > prevThrustCollider.transform.position.x);
        }

        return false;
    }
}
