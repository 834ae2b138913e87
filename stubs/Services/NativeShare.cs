// Stand-in for the native share sheet (NativeShare): prints and keeps what would be shared.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public static string LastShareText;
    public static string LastSharePath;

    public void ShareScreenshotWithText(string text, string screenshotName)
    {
        LastShareText = text;
        LastSharePath = screenshotName;
        Debug.Log("Share " + text + " " + screenshotName);
    }
}
