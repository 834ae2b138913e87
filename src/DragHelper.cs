using UnityEngine;

/// <summary>
/// Follows the finger on the click detector. The first finished drag completes the drag step of
/// the first-throw tutorial (GameManager.CompleteDrag), after which the knife can be thrown.
/// </summary>
public class DragHelper : MonoBehaviour
{
    private GameManager gameManager;
    private Vector2 downPosition;
    private Vector2 dragPosition;
    private bool dragging;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    public void Down(Vector2 position)
    {
        downPosition = position;
        dragPosition = position;
        dragging = false;
    }

    public void BeginDrag()
    {
        dragging = true;
    }

    public void Drag(Vector2 position)
    {
        dragPosition = position;
    }

    public void Up()
    {
        if (dragging && (dragPosition.x != downPosition.x || dragPosition.y != downPosition.y))
        {
            gameManager.CompleteDrag = true;
        }
        dragging = false;
    }
}
