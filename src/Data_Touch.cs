using UnityEngine;

// One finger on the board (Manager_Stage.List_DataTouches).
public class Data_Touch
{
    public Touch touch;
    public int FingerID = -1;
    public Vector3 Prev_Position;       // the finger's world point
    public Unit_Tile Target_Unit = null;    // the piece it holds
}
