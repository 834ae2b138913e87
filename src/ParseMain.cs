using UnityEngine;

/// <summary>
/// Marks the object of the Parse backend start-up; the game only looks it up.
/// </summary>
public class ParseMain : MonoBehaviour
{
}
