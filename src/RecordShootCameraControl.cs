using UnityEngine;

/// <summary>
/// Frames the knife with the record camera before a record screenshot is taken.
/// </summary>
public class RecordShootCameraControl : MonoBehaviour
{
    [SerializeField]
    private Vector3 offset = new Vector3(0f, 0f, -10f);

    private GameManager gameManager;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    public void PrepareCamera()
    {
        transform.position = new Vector3(gameManager.GetKnifePositionX() + offset.x, gameManager.GetKnifePositionY() + offset.y, offset.z);
    }
}
