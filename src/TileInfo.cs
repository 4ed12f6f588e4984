using UnityEngine;

// One piece: its cell on the board, its rect in the pack texture, its center.
public class TileInfo
{
    public int LineX;
    public int LineY;
    public int CenterX;
    public int CenterY;
    public Texture2D MyTexture;
    public Texture2D PackTexture;
    public Rect Pack_Rect;
}
