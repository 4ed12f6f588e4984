using UnityEngine;

// One texture in Manager_Game.CheckTexture's memory check.
public class DebugTextureInfo
{
    public string name;
    public Texture tex;
    public int size;
    public bool isCheck;
}
