using UnityEngine;

// Frames the game camera on the board and both sides where Manager_Stage scatters the pieces.
public class TestCamera : MonoBehaviour
{
    public float Margin = 50.0f;
    public float Framed_Size = 0.0f;            // orthographicSize of the framing (CameraWalk's widest zoom)
    public Vector3 Framed_Position = Vector3.zero;

    public void Init()
    {
        Manager_Stage stage = Manager_Stage.Instance;
        int nSliceCount = Manager_Game.Instance.StageInfo.SliceCount;
        float fSlice = Global.MaxTextureSize / nSliceCount;
        float fHalf = fSlice * 0.5f;
        float fGap = fSlice * stage.RandomGap;

        // Set_FirstPosition: columns start up to 1080 - half a piece out; rows go down from yStart.
        int nRows = (int)(nSliceCount / stage.RandomGap + stage.RandomGap);
        float fTop = (int)(550 - fHalf / stage.RandomGap) + fHalf;
        float fBottom = fTop - fHalf - (nRows - 1) * fGap - fHalf;
        float fBoardHalf = Global.MaxTextureSize * 0.5f;
        fTop = Mathf.Max(fTop, fBoardHalf) + Margin;
        fBottom = Mathf.Min(fBottom, -fBoardHalf) - Margin;
        float fRight = 1080 + fHalf + Margin;

        float fAspect = (float)Screen.width / Screen.height;
        Framed_Size = Mathf.Max((fTop - fBottom) * 0.5f, fRight / fAspect);
        Camera cam = stage.Camera_Game;
        Framed_Position = new Vector3(0, (fTop + fBottom) * 0.5f, cam.transform.position.z);
        cam.orthographic = true;
        cam.orthographicSize = Framed_Size;
        cam.transform.position = Framed_Position;
    }
}
