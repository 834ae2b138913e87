/*
 * Places and moves the game camera for each game mode by moving its parent transform, in response
 * to game events raised through EventManager. Awake subscribes the handlers, caches the parent,
 * camera and animator and the end time of each curve, and picks sizes from the screen aspect
 * ratio; OnDestroy unsubscribes them. SetParametrs sets the pose, projection and shadow distance
 * for each mode. Knife events start coroutines that ease the parent along X in Endless or Y in
 * Trees using the animation curves. Coroutine handles are kept in fields so a new move can stop
 * the one in flight, and button moves take priority over knife-driven X moves.
 */
using System.Collections;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    [Header("Global settings")]
    [Space(10)]
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// Eases ButtonMove, and its last key time sets that slide's duration.
    /// </summary>
    [SerializeField] private AnimationCurve curveButtonMove;
    /// <summary>
    /// Drives the Meditation rise and descent and the Endless 15-unit nudge, and sets how long each
    /// of them lasts.
    /// </summary>
    [SerializeField] private AnimationCurve curveUp;
    /// <summary>
    /// Added to the knife position to get the camera's target, both when following and when placing
    /// the Endless spawn pose.
    /// </summary>
    [SerializeField] private float offsetX;
    [SerializeField] private float offsetY;

    [Header("Meditation settings")]
    [Space(10)]
    [SerializeField] private Vector3 meditationPos;
    [SerializeField] private Vector3 meditationRot;
    [SerializeField] private float mediationSize;
    [Space(10)]

    [Header("Endless settings")]
    [SerializeField] private Vector3 endlessPos;
    [SerializeField] private Vector3 endlessRot;
    [SerializeField] private float endlessSize;
    [Space(10)]

    [Header("Trees settings")]
    [SerializeField] private Vector3 treesPos;
    [SerializeField] private Vector3 treesRot;
    [SerializeField] private float treesSize;

    [Header("Target settings")]
    [Space(10)]
    [SerializeField] private Vector3 targetPos;
    [SerializeField] private Vector3 targetRot;
    [SerializeField] private float targetSize;

    /// <summary>
    /// The camera's parent: every position and rotation change in this class goes to it rather than
    /// to the camera itself.
    /// </summary>
    private Transform moovingTransform;
    /// <summary>
    /// Parent position captured in Awake and restored by ResetCamera.
    /// </summary>
    private Vector3 startPos;
    private Camera cam;
    private Animator anim;

    private Generator generator;
    private GameManager gameManager;

    /// <summary>
    /// Times of each curve's last key, which are the durations the matching coroutines loop for.
    /// </summary>
    private float curveLenght;
    private float curveUpLength;
    private float curveButtonMoveLenght;

    /// <summary>
    /// Resting X that button moves return to; MoveX also writes its target here, so a later
    /// ButtonMoveUp returns to the knife-following spot.
    /// </summary>
    private float saveMoovigTransformPosX;

 
    /// <summary>
    /// Shake gate: it is set by a menu reset, Restart and Revive and cleared after one shake, so
    /// each armed state gives a single game-over shake.
    /// </summary>
    private bool canCameraShake = false;

    /// <summary>
    /// A null handle means no coroutine is tracked in that slot; MoveX and MovingRotateLeft test
    /// buttonMoveCoroutine for this.
    /// </summary>
    private Coroutine buttonMoveCoroutine = null;
    private Coroutine moveXCoroutine = null;
    private Coroutine moveYCoroutine = null;
    private Coroutine cameraKnifeLook = null;
    private Coroutine movingRotateLeftCoroutine = null;

    private Coroutine moovindRotateUpCoroutine = null;
    private Coroutine moovindRotateDownCoroutine = null;


    void Awake()
    {
        EventManager.onMenu += ResetCamera;
        EventManager.onFirstGeneration += SetSpawnPos;
        EventManager.onKnifeThrusted += CameraAction;
        EventManager.onKnifeSpawned += CameraAction;
        EventManager.onKnifeSwiped += CameraLook;
        EventManager.onGameOver += CameraShakeOnGameOver;
        EventManager.onRestart += Restart;
        EventManager.onKnifeRevive += Revive;

        moovingTransform = transform.parent;
        startPos = moovingTransform.position;
        cam = GetComponent<Camera>();
        anim = GetComponent<Animator>();

        // These times bound the lerp loops below. A curve with no keys would make the index -1 and
        // throw here.
        curveLenght = curve.keys[curve.length - 1].time;
        curveUpLength = curveUp.keys[curveUp.length - 1].time;
        curveButtonMoveLenght = curveButtonMove.keys[curveButtonMove.length - 1].time;

        generator = FindObjectOfType<Generator>();
        gameManager = FindObjectOfType<GameManager>();

        // This overwrites the inspector size fields, so the sizes SetParametrs applies come from
        // the screen ratio.
        RecalcAspectRatio();
    }

    /// <summary>
    /// The events are static and keep their handlers alive, so each += in Awake is undone here to
    /// stop calls into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.onMenu -= ResetCamera;
        EventManager.onFirstGeneration -= SetSpawnPos;
        EventManager.onKnifeThrusted -= CameraAction;
        EventManager.onKnifeSpawned -= CameraAction;
        EventManager.onKnifeSwiped -= CameraLook;
        EventManager.onGameOver -= CameraShakeOnGameOver;
        EventManager.onRestart -= Restart;
        EventManager.onKnifeRevive -= Revive;
    }

    /// <summary>
    /// Handler for thrust events. In Meditation it first fires the down animation, then falls
    /// through to the shared follow logic.
    /// </summary>
    private void CameraAction(Vector3 pos, bool newThrust)
    {
        switch(generator.mode)
        {
            case GameMode.Meditation:
                CameraDown();
                break;

        }
        CameraAction(pos);
    }

    private void CameraAction(Vector3 pos)
    {
        float camY = moovingTransform.position.y;
        float camX = moovingTransform.position.x;

        // Exact float compare on either axis: with offsetX 10 and knife x 40, a parent x of
        // exactly 50 ends the call even if Y differs.
        if (camY == pos.y + offsetY || camX == pos.x + offsetX)
        {
            return;
        }

        if(gameManager.gameState != GameState.GamePlay)
        {
            return;
        }

        // A running knife-look coroutine is stopped so it cannot fight the new follow move.
        if (cameraKnifeLook != null)
        {
            StopCoroutine(cameraKnifeLook);
        }

        // Only Endless follows on X and only Trees follows on Y; Meditation and Target leave the
        // position alone here.
        switch (generator.mode)
        {
            case GameMode.Endless:
                if (moveXCoroutine != null)
                {
                    StopCoroutine(moveXCoroutine);
                }
                moveXCoroutine = StartCoroutine(MoveX(pos.x + offsetX));
                break;

            case GameMode.Trees:
                if (moveYCoroutine != null)
                {
                    StopCoroutine(moveYCoroutine);
                }
                moveYCoroutine = StartCoroutine(MoveY(pos.y + offsetY));
                break;
        }
    }

    IEnumerator MoveX(float targetX)
    {
        // Stored before waiting, so ButtonMoveUp returns to the newest follow target even while a
        // button slide is still running.
        saveMoovigTransformPosX = targetX;

        // Waits out any button slide so the two coroutines never write X in the same frame.
        while (buttonMoveCoroutine != null)
        {
            yield return null;
        }

        if (movingRotateLeftCoroutine != null)
        {
            StopCoroutine(movingRotateLeftCoroutine);
            movingRotateLeftCoroutine = null;
        }

        float oldX = moovingTransform.position.x;
        float time = Time.time;
        while (Time.time - time <= curveLenght)
        {
            // Lerps from the start X by the curve value at the elapsed time; with oldX 0, targetX
            // 60 and a curve value of 0.5, X becomes 30.
            float newX = Mathf.Lerp(oldX, targetX, curve.Evaluate(Time.time - time));
            moovingTransform.position = new Vector3(newX, moovingTransform.position.y, moovingTransform.position.z);

            yield return null;
        }

        moveXCoroutine = null;
    }

    IEnumerator MoveY(float targetY)
    {
        // The ambient light gets the destination height once, up front, not per frame.
        Scripts.Utilities.Singleton<TreesBgAmbientLight>.Instance.SetAmbient(targetY);

        float oldY = moovingTransform.position.y;
        float time = Time.time;
        while (Time.time - time <= curveLenght)
        {
            float newY = Mathf.Lerp(oldY, targetY, curve.Evaluate(Time.time - time));
            moovingTransform.position = new Vector3(moovingTransform.position.x, newY, moovingTransform.position.z);

            yield return null;
        }
    }

    private void SetSpawnPos(Transform tr)
    {
        switch (generator.mode)
        {
            case GameMode.Endless:
                // Only Endless reacts: its pose takes the spawn X plus offsetX, then SetParametrs
                // resets the camera and applies that pose.
                endlessPos = new Vector3(tr.position.x + offsetX, endlessPos.y, endlessPos.z);
                SetParametrs();
                break;
        }
    }

    private void ResetCamera()
    {
        StopAllCoroutines();
        canCameraShake = true;
        moovingTransform.position = startPos;
        moovingTransform.eulerAngles = Vector3.zero;

        cam.orthographic = true;
        // A negative near plane keeps geometry behind the orthographic camera's position visible.
        cam.nearClipPlane = -200;  
        cam.orthographicSize = 70;

        // StopAllCoroutines leaves the handles set, so these two are nulled by hand; MoveX waits
        // for buttonMoveCoroutine to become null and would otherwise wait forever.
        buttonMoveCoroutine = null;
        movingRotateLeftCoroutine = null;
    }

    public void SetParametrs(bool reset = true)
    {
        if(reset)
        {
            ResetCamera();
        }
        // During the full tutorial only the reset runs, and the mode pose is not applied.
        if (gameManager.GetGuiState() == GuiState.FullTutorial)
            return;

        switch (generator.mode)
        {
            case GameMode.Meditation:
                cam.orthographic = true;
                cam.nearClipPlane = -200f;
                cam.orthographicSize = mediationSize;
                moovingTransform.position = meditationPos;
                moovingTransform.eulerAngles = meditationRot;
                QualitySettings.shadowDistance = 35;
                break;

            case GameMode.Endless:
                cam.orthographic = true;
                cam.nearClipPlane = -200f;
                cam.orthographicSize = endlessSize;
                moovingTransform.position = endlessPos;
                moovingTransform.eulerAngles = endlessRot;
                QualitySettings.shadowDistance = 35;
                break;

            case GameMode.Target:
                cam.orthographic = true;
                cam.nearClipPlane = -200f;
                cam.orthographicSize = targetSize;
                moovingTransform.position = targetPos;
                moovingTransform.eulerAngles = targetRot;
                QualitySettings.shadowDistance = 126;
                break;

            case GameMode.Trees:
                // Trees uses a perspective camera, so treesSize is read as a field of view in
                // degrees rather than an orthographic size.
                cam.orthographic = false;
                cam.nearClipPlane = 128f;
                cam.fieldOfView = treesSize;
                moovingTransform.position = treesPos;
                moovingTransform.eulerAngles = treesRot;
                QualitySettings.shadowDistance = 145;
                break;
        }
    }

    private void CameraShake()
    {
        // One shake per arming: the flag stays cleared until ResetCamera, Revive or Restart sets
        // it again.
        if (!canCameraShake)
            return;
        canCameraShake = false;

        anim.SetTrigger("shake");
    }

    private void CameraDown()
    {
        anim.SetTrigger("down");
    }

    private void Revive()
    {
        canCameraShake = true;
    }

    /// <summary>
    /// Ignored in the menu. Otherwise it re-arms the shake and snaps Meditation or Trees back to
    /// their base position, while Endless and Target keep the current one.
    /// </summary>
    private void Restart()
    {
        if(gameManager.gameState == GameState.Menu)
        {
            return;
        }
        canCameraShake = true;
        switch (generator.mode)
        {
            case GameMode.Meditation:
                // The Meditation glides are stopped so they stop writing position after the snap
                // below.
                if (cameraKnifeLook != null)
                {
                    StopCoroutine(cameraKnifeLook);
                }

                if (moovindRotateDownCoroutine != null)
                {
                    StopCoroutine(moovindRotateDownCoroutine);
                }

                if (moovindRotateUpCoroutine != null)
                {
                    StopCoroutine(moovindRotateUpCoroutine);
                }

                moovingTransform.position = meditationPos;
                break;

            case GameMode.Endless:
                break;

            case GameMode.Target:
                break;

            case GameMode.Trees:
                moovingTransform.position = treesPos;
                break;
        }
    }

    public AnimationCurve GetMoveCurve()
    {
        return curve;
    }

    public float GetTreesY()
    {
        return treesPos.y;
    }

    public void ButtonMoveDown()
    {
        // The resting X is read from the live position only when neither a follow move nor a slide
        // is running. An interrupted MoveX has already stored its target, and a running slide
        // would give a midway X.
        bool newSave = true;

        if(moveXCoroutine != null)
        {
            StopCoroutine(moveXCoroutine);
            moveXCoroutine = null;

            newSave = false;
        }

        if(buttonMoveCoroutine != null)
        {
            StopCoroutine(buttonMoveCoroutine);
        }
        else if(newSave)
        {
            saveMoovigTransformPosX = moovingTransform.position.x;
        }

        // With a resting X of 100, this targets 150 and ButtonMoveUp returns to 100, even if this
        // is pressed again mid-slide.
        buttonMoveCoroutine = StartCoroutine(ButtonMove(saveMoovigTransformPosX + 50));

    }

    public void ButtonMoveUp()
    {
        // A follow move is cancelled here too, so the slide back lands on saveMoovigTransformPosX,
        // which MoveX may have updated.
        if (moveXCoroutine != null)
        {
            StopCoroutine(moveXCoroutine);
            moveXCoroutine = null;
        }
        if (buttonMoveCoroutine != null)
        {
            StopCoroutine(buttonMoveCoroutine);
        }

        buttonMoveCoroutine = StartCoroutine(ButtonMove(saveMoovigTransformPosX)); ;

    }

    IEnumerator ButtonMove(float targetX)
    {
        if (movingRotateLeftCoroutine != null)
        {
            StopCoroutine(movingRotateLeftCoroutine);
            movingRotateLeftCoroutine = null;
        }

        float oldX = moovingTransform.position.x;
        float time = Time.time;

        while(Time.time - time < curveButtonMoveLenght)
        {
            float newX = Mathf.Lerp(oldX, targetX, curveButtonMove.Evaluate(Time.time - time));
            moovingTransform.position = new Vector3(newX, moovingTransform.position.y, moovingTransform.position.z);

            yield return null;
        }

        // Cleared on completion so MoveX, which waits for null, can go ahead.
        buttonMoveCoroutine = null;
    }

    /// <summary>
    /// Swipe handler that restarts the knife-watching coroutine for Meditation or Endless; other
    /// modes do nothing.
    /// </summary>
    void CameraLook(ref float value)
    {
        if (gameManager.GetGeneratorMode() == GameMode.Meditation)
        {
            if (cameraKnifeLook != null)
            {
                StopCoroutine(cameraKnifeLook);
            }

            cameraKnifeLook = StartCoroutine(CameraKnifeLookZen());
        }
        else if (gameManager.GetGeneratorMode() == GameMode.Endless)
        {
            if (cameraKnifeLook != null)
            {
                StopCoroutine(cameraKnifeLook);
            }

            cameraKnifeLook = StartCoroutine(CameraKnifeLookEndless());
        }
    }

    /// <summary>
    /// Polls the knife every frame. Rising above y 35 faster than 50 starts the upward glide once.
    /// After that, falling below 35 faster than -50 stops it, starts the descent and ends this
    /// watcher.
    /// </summary>
    IEnumerator CameraKnifeLookZen()
    {
        // Clearing the handles lets this watcher start a new rise even after an earlier swipe's
        // glide.
        moovindRotateUpCoroutine = null;
        moovindRotateDownCoroutine = null;

        while(true)
        {
            if(gameManager.GetKnifePositionY() > 35 && gameManager.GetKnifeVelocityY() > 50)
            {
                if(moovindRotateUpCoroutine == null)
                {
                    moovindRotateUpCoroutine = StartCoroutine(MovingRotateUp());
                }
            }
            else if(moovindRotateUpCoroutine != null && gameManager.GetKnifePositionY() < 35 && gameManager.GetKnifeVelocityY() < -50)
            {
                StopCoroutine(moovindRotateUpCoroutine);
                if(moovindRotateDownCoroutine == null)
                {
                    moovindRotateDownCoroutine = StartCoroutine(MovingRotateDown());
                }

                // The watcher stops itself through its own handle and halts at the yield below.
                StopCoroutine(cameraKnifeLook);

            }

            yield return null;
        }
    }

    IEnumerator CameraKnifeLookEndless()
    {
        // The threshold is 45 units past the knife's X at swipe time; for example, a knife at 10
        // gives 55.
        float targetX = gameManager.GetKnifePositionX() + 45;

        while(true)
        {
            if (gameManager.GetKnifePositionX() > targetX)
            {
                // Yielding the started coroutine waits until the nudge finishes before the watcher
                // stops itself.
                yield return movingRotateLeftCoroutine = StartCoroutine(MovingRotateLeft());

                StopCoroutine(cameraKnifeLook);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Glides from meditationPos.y to a height of 23 over curveUp's length and pins X and Z to
    /// meditationPos. The yield comes first, so the first write happens on the next frame.
    /// </summary>
    IEnumerator MovingRotateUp()
    {
        float time = Time.time;

        while (Time.time - time <= curveUpLength)
        {
            yield return null;
            float newY = Mathf.Lerp(meditationPos.y, 23, curveUp.Evaluate(Time.time - time));
            moovingTransform.position = new Vector3(meditationPos.x, newY, meditationPos.z);
        }
    }

    IEnumerator MovingRotateDown()
    {
        // Starts from wherever the rise left off, so an interrupted rise descends smoothly.
        float startY = moovingTransform.position.y;

        float time = Time.time;
        while (Time.time - time <= curveUpLength)
        {
            yield return null;
            float newY = Mathf.Lerp(startY, meditationPos.y, curveUp.Evaluate(Time.time - time));
            moovingTransform.position = new Vector3(meditationPos.x, newY, meditationPos.z);
        }
    }

    IEnumerator MovingRotateLeft()
    {
        // A running button slide owns X, so the nudge is skipped.
        if (buttonMoveCoroutine != null)
        {
            yield break;
        }

        float time = Time.time;
        float start = moovingTransform.position.x;
        float target = start + 15;

        while (Time.time - time <= curveUpLength)
        {
            yield return null;
            float newX = Mathf.Lerp(start, target, curveUp.Evaluate(Time.time - time));
            // Y and Z come from endlessPos rather than the current position, which snaps those
            // axes to the Endless pose.
            moovingTransform.position = new Vector3(newX, endlessPos.y, endlessPos.z);
        }

        movingRotateLeftCoroutine = null;

    }

    /// <summary>
    /// Ratio is width over height, so portrait screens give values below 1. Ratios of 0.75 and up
    /// use the smallest sizes and 0.5 and below the largest. The bands 0.57 to 0.75 and 0.50 to
    /// 0.55 interpolate, and 0.55 to 0.57 stays flat.
    /// </summary>
    void RecalcAspectRatio()
    {
        float ratio = (float)Screen.width / Screen.height;

        if (ratio >= 0.75f)
        {
            mediationSize = 32;
            endlessSize = 43;
            treesSize = 41;
            targetSize = 77;
        }
        else if(ratio < 0.75f && ratio > 0.57f)
        {
            // Maps 0.57..0.75 onto 0..1 and rounds down: a ratio of 0.66 gives 0.5, so
            // mediationSize = Floor(Lerp(37, 32, 0.5)) = Floor(34.5) = 34.
            float curentValue = (ratio - 0.57f) / 0.18f;

            mediationSize = Mathf.Floor(Mathf.Lerp(37, 32, curentValue));
            endlessSize = Mathf.Floor(Mathf.Lerp(48, 43, curentValue));
            treesSize = Mathf.Floor(Mathf.Lerp(46, 41, curentValue));
            targetSize = Mathf.Floor(Mathf.Lerp(82, 77, curentValue));
        }
        else
        {
            if(ratio <= 0.57f && ratio >= 0.55f)
            {
                mediationSize = 37;
                endlessSize = 48;
                treesSize = 46;
                targetSize = 82;
            }
            else if(ratio < 0.55f && ratio > 0.5f)
            {
                // Maps 0.50..0.55 onto 0..1 and rounds up: a ratio of 0.525 gives 0.5, so
                // mediationSize = Ceil(Lerp(42, 37, 0.5)) = Ceil(39.5) = 40.
                float curentValue = (ratio - 0.5f) / (0.55f - 0.5f);

                mediationSize = Mathf.Ceil(Mathf.Lerp(42, 37, curentValue));
                endlessSize = Mathf.Ceil(Mathf.Lerp(53, 48, curentValue));
                treesSize = Mathf.Ceil(Mathf.Lerp(51, 46, curentValue));
                targetSize = Mathf.Ceil(Mathf.Lerp(90, 82, curentValue));
            }
            else if(ratio <= 0.5f)
            {
                mediationSize = 42;
                endlessSize = 53;
                treesSize = 51;
                targetSize = 90;
            }
        }
    }

    /// <summary>
    /// Game over shakes the camera only when the shake is armed.
    /// </summary>
    private void CameraShakeOnGameOver(ref Collider col)
    {
        CameraShake();
    }
}
