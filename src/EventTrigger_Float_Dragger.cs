/*
 * Moves its object by dragging. Start finds the parent canvas and the stage camera. OnBeginDrag
 * records the pointer position converted from screen to world to canvas space. Each OnDrag
 * converts the new position the same way, adds the difference to localPosition and keeps that
 * position for the next frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//이벤트 트리거 객체
[RequireComponent (typeof (Button))]
public class EventTrigger_Float_Dragger : EventTrigger
{
    public RectTransform MyCanvasRect;
    public Camera MyCamera;
    public RectTransform ButtonRect;
    Vector2 prevPosition;
    Vector2 currentPos;
    
    void Start()
    {
        MyCanvasRect = transform.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        MyCamera = Manager_Stage.Instance.Camera_Game;
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        prevPosition = Util.WorldToCanvasPosition(MyCanvasRect, MyCamera, MyCamera.ScreenToWorldPoint(eventData.position));
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        currentPos = Util.WorldToCanvasPosition(MyCanvasRect, MyCamera, MyCamera.ScreenToWorldPoint(eventData.position));
        // Adding only the frame-to-frame change keeps the grab point under the pointer instead of
        // snapping the object's origin to it.
        transform.localPosition += (Vector3)(currentPos - prevPosition);

        prevPosition = currentPos;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
