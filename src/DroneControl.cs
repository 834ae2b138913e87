using System.Collections;
using UnityEngine;

/// <summary>
/// Trees mode: a tap sends the drone across above the knife. Hitting its chest with the knife
/// drops the chest and pays coins; hitting the drone itself knocks it down.
/// </summary>
public class DroneControl : MonoBehaviour
{
    /// <summary>
    /// The flying drone (with its colliders and the OnCollisionReciever); the chest is its child.
    /// </summary>
    [SerializeField]
    private GameObject drone;
    [SerializeField]
    private GameObject chest;
    [SerializeField]
    private int chestCoins = 10;
    [SerializeField]
    private float speed = 8f;
    [SerializeField]
    private float heightAboveKnife = 12f;
    [SerializeField]
    private float halfWidth = 15f;
    [SerializeField]
    private float cooldown = 5f;

    private GameManager gameManager;
    private Coroutine flight;
    private float lastFlightEnd = float.MinValue;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    private void OnDisable()
    {
        flight = null;
    }

    public void DroneStart()
    {
        if (flight != null || Time.time - lastFlightEnd < cooldown || !gameObject.activeInHierarchy)
        {
            return;
        }

        flight = StartCoroutine(Fly());
    }

    /// <summary>
    /// Called with the drone's own collider that the knife hit.
    /// </summary>
    public void SetCollision(Collider col)
    {
        if (flight == null)
        {
            return;
        }

        if (col.CompareTag("DroneChest"))
        {
            if (chest.activeSelf)
            {
                chest.SetActive(false);
                gameManager.SetMoney(chestCoins);
            }
        }
        else
        {
            StopCoroutine(flight);
            EndFlight();
        }
    }

    private IEnumerator Fly()
    {
        float y = gameManager.GetKnifePositionY() + heightAboveKnife;
        float startX = gameManager.GetKnifePositionX() - halfWidth;
        float startTime = Time.time;
        float duration = 2f * halfWidth / speed;

        chest.SetActive(true);
        drone.transform.position = new Vector3(startX, y, drone.transform.position.z);
        drone.SetActive(true);

        while (Time.time - startTime < duration)
        {
            drone.transform.position = new Vector3(startX + (Time.time - startTime) * speed, y, drone.transform.position.z);
            yield return null;
        }

        EndFlight();
    }

    private void EndFlight()
    {
        drone.SetActive(false);
        lastFlightEnd = Time.time;
        flight = null;
    }
}
