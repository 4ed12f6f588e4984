using System;
using UnityEngine;

// The piece-shape mask of one slice count: a band one slice high that Manager_GameTexture lays along each cut.
[Serializable]
public class Data_Mask_TextureInfo
{
    public int SliceCount;
    public int Mask_LineY = 1;              // bands (rows of Sliced_Size) in the mask texture
    public Texture2D MaskTexture;           // Global.MaxTextureSize wide
    public Texture2D MaskTexture_Small;     // 512 wide

    // Plain mask: mid-grey band with one transparent row across its middle, a straight cut.
    public static Data_Mask_TextureInfo Create_Plain(int nSliceCount)
    {
        Data_Mask_TextureInfo info = new Data_Mask_TextureInfo();
        info.SliceCount = nSliceCount;
        info.Mask_LineY = 1;
        info.MaskTexture = Make_Plain_Band(Global.MaxTextureSize, nSliceCount);
        info.MaskTexture_Small = Make_Plain_Band(512, nSliceCount);
        return info;
    }

    static Texture2D Make_Plain_Band(int nWidth, int nSliceCount)
    {
        int nHeight = (nWidth + nSliceCount - 1) / nSliceCount;    // rounded up, so that pieces saved side by side link at load
        Color grey = new Color32(127, 127, 127, 255);
        Color cut = new Color32(127, 127, 127, 0);
        Color[] colors = new Color[nWidth * nHeight];
        for (int y = 0; y < nHeight; ++y)
        {
            for (int x = 0; x < nWidth; ++x)
            {
                colors[x + y * nWidth] = (y == nHeight / 2) ? cut : grey;
            }
        }
        Texture2D tex = new Texture2D(nWidth, nHeight, TextureFormat.RGBA32, false);
        tex.name = string.Format("Mask_Plain_{0}_{1}", nSliceCount, nWidth);
        tex.SetPixels(colors);
        tex.Apply();
        return tex;
    }
}
