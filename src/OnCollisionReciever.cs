/*
 * Forwards the collider of the first contact of each collision to the referenced receiver.
 */
using UnityEngine;

public class OnCollisionReciever : MonoBehaviour
{
    [SerializeField]
    private DroneControl reciever = null;

    private void OnCollisionEnter(Collision collision)
    {
        reciever.SetCollision(collision.contacts[0].thisCollider);
    }
}
