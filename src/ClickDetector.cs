/*
 * Turns UI pointer events on this object into knife and drag input. A press tells the current
 * knife it was touched, passes the press position to the DragHelper and notifies the GameManager.
 * Release, drag and drag start go only to the DragHelper.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler
{
    [SerializeField] private DragHelper dragHelper;
    private GameManager gameManager;


    private void Awake()
    {
        // Looked up once in Awake and used on every press afterwards.
        gameManager = FindObjectOfType<GameManager>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        gameManager.GetCurrentKnifeControl().OnKnifeTouched();

        dragHelper.Down(eventData.position);

        gameManager.ClickDetectorPointerDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        dragHelper.Up();
    }

    public void OnDrag(PointerEventData eventData)
    {
        dragHelper.Drag(eventData.position);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragHelper.BeginDrag();
    }
}
