using System.Collections;
using UnityEngine;

/// <summary>
/// Takes the record screenshot and shares it with a text.
/// </summary>
public class ScreenShooter : MonoBehaviour
{
    [SerializeField]
    private string screenshotName = "KnifeRecord.png";

    private NativeShare nativeShare;
    private bool hasScreenshot;

    private void Awake()
    {
        nativeShare = FindObjectOfType<NativeShare>();
    }

    /// <summary>
    /// Captures the screen for the record share. In play (nextFrame true) the capture waits one
    /// frame so the record camera has moved; the record window opened from a button captures at once.
    /// </summary>
    public void TakeScreenshoot(bool nextFrame = true)
    {
        if (nextFrame && gameObject.activeInHierarchy)
        {
            StartCoroutine(Capture());
        }
        else
        {
            Shoot();
        }
    }

    public void Share(string text)
    {
        if (!hasScreenshot)
        {
            Shoot();
        }
        nativeShare.ShareScreenshotWithText(text, screenshotName);
    }

    private IEnumerator Capture()
    {
        yield return null;
        Shoot();
    }

    private void Shoot()
    {
        hasScreenshot = true;
        Debug.Log("Screenshot " + screenshotName);
    }
}
