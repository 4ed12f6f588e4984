/*
 * Pans and pinch-zooms the game camera from touches kept in a list keyed by fingerId.
 * OnPointerDown adds a touch, OnDrag replaces it and moves the camera, and OnPointerUp removes it.
 * IsWorking stays true while any touch is held. With one touch the camera pans by the finger's
 * screen delta. With two or more touches, drags by the first two zoom, clamped between MinZoomRate
 * of TestCam.Framed_Size and Framed_Size. Reset drops every touch and reframes the camera through
 * TestCam.Init.
 */
using System.Collections.Generic;
using UnityEngine;

// Board camera by touch: one finger on the empty board pans, two fingers pinch-zoom.
public class CameraWalk : MonoBehaviour
{
    private static CameraWalk m_this = null;

    public static CameraWalk Instance
    {
        get { return m_this; }
    }

    public bool IsWorking = false;
    public float MinZoomRate = 0.25f;
    List<Touch> m_Touches = new List<Touch>();

    void Awake()
    {
        // The last CameraWalk to run Awake becomes Instance.
        m_this = this;
    }

    public void Reset()
    {
        m_Touches.Clear();
        IsWorking = false;
        // TestCam.Init puts orthographicSize and position back to the framed view.
        Manager_Stage.Instance.TestCam.Init();
    }

    int Find_Touch(int fingerId)
    {
        for (int i = 0; i < m_Touches.Count; ++i)
        {
            if (m_Touches[i].fingerId == fingerId)
            {
                return i;
            }
        }
        return -1;
    }

    public void OnPointerDown(Touch touch)
    {
        if (Manager_Stage.Instance.CanMapControl == false)
        {
            return;
        }
        // A repeated down for a finger already tracked replaces its entry and moves it to the end,
        // so list order follows press order.
        int nIndex = Find_Touch(touch.fingerId);
        if (nIndex != -1)
        {
            m_Touches.RemoveAt(nIndex);
        }
        m_Touches.Add(touch);
        IsWorking = true;
    }

    public void OnDrag(Touch touch)
    {
        int nIndex = Find_Touch(touch.fingerId);
        if (nIndex == -1)
        {
            return;
        }
        Touch prev = m_Touches[nIndex];
        // The stored touch is updated even while map control is off, so the next delta is measured
        // from here and the camera does not jump when control returns.
        m_Touches[nIndex] = touch;
        if (Manager_Stage.Instance.CanMapControl == false)
        {
            return;
        }

        Camera cam = Manager_Stage.Instance.Camera_Game;
        if (m_Touches.Count == 1)
        {
            Vector2 vDelta = touch.position - prev.position;
            // World units per pixel: the camera shows 2 × orthographicSize over Screen.height
            // pixels, so size 540 on a 1080-pixel screen gives 1 unit per pixel.
            float fUnit = cam.orthographicSize * 2.0f / Screen.height;
            // Subtracting the delta moves the board along with the finger.
            cam.transform.position -= new Vector3(vDelta.x * fUnit, vDelta.y * fUnit, 0);
        }
        else if (nIndex < 2)
        {
            // Only the first two touches zoom, each measured against the other. Spreading them
            // from 200 to 250 pixels scales a size of 800 to 640, which zooms in.
            Vector2 vOther = m_Touches[1 - nIndex].position;
            float fPrev = Vector2.Distance(prev.position, vOther);
            float fNow = Vector2.Distance(touch.position, vOther);
            // A zero distance would make a zero size or a division by zero, so that frame is
            // skipped.
            if (fPrev > 0.0f && fNow > 0.0f)
            {
                float fMax = Manager_Stage.Instance.TestCam.Framed_Size;
                // With MinZoomRate 0.25 and Framed_Size 1200, the size stays between 300 and 1200.
                cam.orthographicSize = Mathf.Clamp(cam.orthographicSize * fPrev / fNow, fMax * MinZoomRate, fMax);
            }
        }
    }

    public void OnPointerUp(Touch touch)
    {
        int nIndex = Find_Touch(touch.fingerId);
        if (nIndex != -1)
        {
            m_Touches.RemoveAt(nIndex);
        }
        IsWorking = m_Touches.Count > 0;
    }
}
