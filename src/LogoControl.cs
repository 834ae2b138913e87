/*
 * Lets the player tilt a logo by dragging, within set angle limits, and eases it back to its rest
 * rotation on release. Starting a drag stops any running return and turns the Animator off, so the
 * idle animation cannot overwrite the manual rotation. Ending a drag starts the return coroutine.
 * That coroutine turns the Animator back on and retriggers idle one second after the rotation
 * arrives.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class LogoControl : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [SerializeField]
    private AnimationCurve curve = null;
    [SerializeField]
    private float speed;
    [SerializeField]
    private float maxAngleX;
    [SerializeField]
    private float maxAngleY;
    [SerializeField]
    private float maxAngleZ;

    private Transform thisTransform = null;
    private Animator anim = null;
    private float curveLenght;
    private float ratioScreenX;
    private float ratioScreenY;
    private WaitForSeconds wait1s = new WaitForSeconds(1f);

    private void Awake()
    {
        thisTransform = transform;
        anim = GetComponent<Animator>();
        curveLenght = curve.keys[curve.length - 1].time;
        // Scales drag deltas by screen size so tilt speed matches across resolutions; on a
        // 2000-pixel-wide screen a 10-pixel drag counts as 5.
        ratioScreenX = 1000f / Screen.width;
        ratioScreenY = 1000f / Screen.height;
    }

    private void OnEnable()
    {
        anim.SetTrigger("idle");
    }

    public void OnDrag(PointerEventData eventData)
    {
        float horizontal = eventData.delta.x;
        float vertical = eventData.delta.y;

        float rotationX = horizontal * speed * Mathf.Deg2Rad * ratioScreenX;
        float rotationY = vertical * speed * Mathf.Deg2Rad * ratioScreenY;

        // Once roll leaves the band of plus or minus maxAngleZ around zero, all drag input is
        // ignored.
        if ((thisTransform.eulerAngles.z > maxAngleZ) && thisTransform.eulerAngles.z < (360 - maxAngleZ))
        {
            return;
        }

        // Yaw is applied only while the current yaw lies within maxAngleX of zero, reading angles
        // above 360 minus the limit as small negative ones.
        if ((!(thisTransform.eulerAngles.y > maxAngleX) || !(thisTransform.eulerAngles.y < (360 - maxAngleX))))
        {
            thisTransform.Rotate(Vector3.up, -rotationX);
        }

        if ((!(thisTransform.eulerAngles.x > maxAngleY) || !(thisTransform.eulerAngles.x < (360 - maxAngleY))))
        {
            thisTransform.Rotate(Vector3.right, rotationY);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        StartCoroutine(ResetRotate());
        SoundManager.Play("logoOff");
        Scripts.Utilities.Singleton<AnalyticsManager>.Instance.SetLogoTap();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        StopAllCoroutines();
        anim.enabled = false;
        SoundManager.Play("logoOn");
    }

    private IEnumerator ResetRotate()
    {
        Quaternion start = thisTransform.rotation;
        Quaternion end = Quaternion.identity;

        float time = Time.time;

        while (Time.time - time <= curveLenght)
        {
            // LerpUnclamped follows the curve exactly, so curve values past 1 swing beyond the
            // rest rotation before settling.
            thisTransform.rotation = Quaternion.LerpUnclamped(start, end, curve.Evaluate(Time.time - time));
            yield return null;
        }

        yield return wait1s;

        anim.enabled = true;
        anim.SetTrigger("idle");
    }
}
