/*
 * Resizes the floating preview by dragging its handle. A drag start reserves Change_Size on the
 * preview, and a drag end reserves Idle. During the drag, the pointer is measured in canvas space
 * from the panel's local position, with width to the right and height downward. The larger value
 * is used for both sides and clamped to 128–512. For example, 300 right and 200 down gives
 * 300x300, and 600 right gives 512x512.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//이벤트 트리거 객체
public class EventTrigger_Size_Change : EventTrigger
{
    public Control_Floatting_Preview Control_Preview;

    public Canvas MyCanvas;
    public RectTransform MyCanvasRect;
    public Camera MyCamera;
    public RectTransform ButtonRect;
    Vector2 uiPosition;
    Vector2 sizeDelta;

    void Start()
    {
        MyCanvas = transform.GetComponentInParent<Canvas>();
        MyCanvasRect = MyCanvas.GetComponent<RectTransform>();
        MyCamera = Manager_Stage.Instance.Camera_Game;
        ButtonRect = GetComponent<RectTransform>();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // The reservation takes effect only when the preview is not mid open or close; Change_Size
        // has no enter, update or exit methods, so its delegates stay null.
        Control_Preview.Set_Next_State(State_Floating_Preview.Change_Size);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        uiPosition = Util.WorldToCanvasPosition(MyCanvasRect, MyCamera, MyCamera.ScreenToWorldPoint(eventData.position));
        // The panel's top-left pivot, set after opening, makes localPosition the corner this
        // measurement starts from.
        sizeDelta = new Vector2(uiPosition.x - Control_Preview.rectTransform.localPosition.x,
            Control_Preview.rectTransform.localPosition.y -uiPosition.y);

        if(sizeDelta.x > sizeDelta.y)
        {
            sizeDelta.y = sizeDelta.x;
        }
        else
        {
            sizeDelta.x = sizeDelta.y;
        }

        if(sizeDelta.x < 128.0f)
        {
            sizeDelta.x = sizeDelta.y = 128.0f;
        }
        else if(sizeDelta.x > 512.0f)
        {
            sizeDelta.x = sizeDelta.y = 512.0f;
        }

        Control_Preview.rectTransform.sizeDelta = sizeDelta;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        Control_Preview.Set_Next_State(State_Floating_Preview.Idle);
    }
}
