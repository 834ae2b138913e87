/*
 * Component holding an inspector-set flag and a year, month and day.
 */
using UnityEngine;

public class Protect : MonoBehaviour
{
    [SerializeField] bool protect;
    [SerializeField] int year;
    [SerializeField] int month;
    [SerializeField] int day;

    void Start()
    {
    }
}
