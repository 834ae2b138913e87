/*
 * Plain data holder for a width and upward and downward heights.
 */
using UnityEngine;

public class StuffControl : MonoBehaviour 
{
    public float width;
    public float heightUp;
    public float heightDown;
}
