/*
 * Clones the newest sky part one generateStepOffset higher whenever a thrust's y plus
 * generateStartOffset passes the y of that part's first child. The clone replaces generatePart, so
 * each check measures against the newest part, and one thrust adds at most one part.
 */
using UnityEngine;

public class TreesSkyPartGenerator : MonoBehaviour
{
    [SerializeField]
    private Transform generatePart;
    [SerializeField]
    private float generateStartOffset;
    [SerializeField]
    private float generateStepOffset;

    private float realPosOffsetY;

    private void Awake()
    {
        EventManager.onKnifeThrusted += CheckPart;
        realPosOffsetY = generatePart.GetChild(0).position.y;
    }

    private void OnDestroy()
    {
        EventManager.onKnifeThrusted -= CheckPart;
    }

    private void CheckPart(Vector3 pos, bool newThrust)
    {
        if (pos.y + generateStartOffset > realPosOffsetY)
        {
            generatePart = Instantiate(generatePart, new Vector3(generatePart.position.x, generatePart.position.y + generateStepOffset, generatePart.position.z), Quaternion.identity, generatePart.parent);
            realPosOffsetY = generatePart.GetChild(0).position.y;
        }
    }

}
