/*
 * Static helpers for the rest of the game: resampling and filling textures, a point-in-circle
 * test, clear rewards for a slice count, canvas and RectTransform math, cutting a string to a byte
 * budget, and a wait that ignores the time scale.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class Util
{
    // A new readable texture of width x height: nearest pixel, or bilinear when isBilinear.
    public static Texture2D ResizeTexture(Texture2D source, int width, int height, bool isBilinear = false)
    {
        Color[] src = source.GetPixels();
        int srcWidth = source.width;
        int srcHeight = source.height;
        Color[] dst = new Color[width * height];
        float ratioX = (float)srcWidth / width;
        float ratioY = (float)srcHeight / height;

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (isBilinear)
                {
                    // Maps pixel centres. Upscaling 2 pixels to 4 gives ratioX 0.5, so x 0 lands
                    // at -0.25 and clamps to 0, while x 1 lands at 0.25 and mixes 75% of source
                    // pixel 0 with 25% of pixel 1.
                    float u = System.Math.Clamp((x + 0.5f) * ratioX - 0.5f, 0.0f, srcWidth - 1);
                    float v = System.Math.Clamp((y + 0.5f) * ratioY - 0.5f, 0.0f, srcHeight - 1);
                    int x0 = (int)u, y0 = (int)v;
                    int x1 = System.Math.Min(x0 + 1, srcWidth - 1), y1 = System.Math.Min(y0 + 1, srcHeight - 1);
                    float fx = u - x0, fy = v - y0;
                    Color bottom = Mix(src[y0 * srcWidth + x0], src[y0 * srcWidth + x1], fx);
                    Color top = Mix(src[y1 * srcWidth + x0], src[y1 * srcWidth + x1], fx);
                    dst[y * width + x] = Mix(bottom, top, fy);
                }
                else
                {
                    // Nearest pixel by truncation: shrinking 4 pixels to 2 gives a ratio of 2, so
                    // x 0 reads pixel 0 and x 1 reads pixel 2.
                    dst[y * width + x] = src[(int)(y * ratioY) * srcWidth + (int)(x * ratioX)];
                }
            }
        }

        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
        result.SetPixels(dst);
        result.Apply();
        return result;
    }

    static Color Mix(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static Color[] FillTextureColors(int width, int height, Color color)
    {
        Color[] colors = new Color[width * height];
        FillTextureColors(ref colors, color);
        return colors;
    }

    public static void FillTextureColors(ref Color[] colors, Color color)
    {
        for (int i = 0; i < colors.Length; i++)
            colors[i] = color;
    }

    public static bool Place_Vector2_In_Radius(Vector2 a, Vector2 b, float radius)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        return dx * dx + dy * dy <= radius * radius;
    }

    // Coins for clearing a puzzle of slice x slice pieces.
    public static int Get_ClearCoin(int slice)
    {
        // Integer division rounds down: slice 5 gives 25 / 2 = 12 coins, and slice 8 gives 32.
        return slice * slice / 2;
    }

    public static int Get_ClearStar(int slice)
    {
        // 12 or more slices give 3 stars, 8 to 11 give 2, and anything smaller gives 1.
        if (slice >= 12)
            return 3;
        if (slice >= 8)
            return 2;
        return 1;
    }

    public static float linear(float start, float end, float value)
    {
        return start + (end - start) * value;
    }

    // World point -> position in the canvas' local space (centre at 0,0).
    public static Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
    {
        Vector3 viewport = camera.WorldToViewportPoint(position);
        Vector2 size = canvas.sizeDelta;
        // The viewport range 0..1 is scaled by sizeDelta and shifted so the centre is 0; for
        // example, viewport (1, 0) on a 1080 x 1920 canvas gives (540, -960).
        return new Vector2(viewport.x * size.x - size.x * 0.5f, viewport.y * size.y - size.y * 0.5f);
    }

    // Changes the pivot and keeps the rect where it is on screen.
    public static void SetPivot(RectTransform rectTransform, Vector2 pivot)
    {
        Vector2 size = rectTransform.sizeDelta;
        Vector3 scale = rectTransform.localScale;
        Vector2 delta = pivot - rectTransform.pivot;
        rectTransform.pivot = pivot;
        // Moves the rect by the pivot change times its scaled size: changing pivot x from 0.5 to 0
        // on a 100-wide rect at scale 1 gives a delta of -0.5 and shifts localPosition.x by -50.
        rectTransform.localPosition += new Vector3(delta.x * size.x * scale.x, delta.y * size.y * scale.y, 0);
    }

    public static void SwapParents(RectTransform a, RectTransform b)
    {
        Transform parentA = a.parent;
        Transform parentB = b.parent;
        int siblingA = a.GetSiblingIndex();
        int siblingB = b.GetSiblingIndex();
        Vector3 positionA = a.localPosition;
        Vector3 positionB = b.localPosition;

        a.SetParent(parentB, false);
        b.SetParent(parentA, false);
        a.SetSiblingIndex(siblingB);
        b.SetSiblingIndex(siblingA);
        a.localPosition = positionB;
        b.localPosition = positionA;
    }

    // The longest start of str that is at most nBytes long (in the encoding the callers measure with).
    public static string StringCutOff(string str, int nBytes)
    {
        Encoding encoding = Encoding.Default;
        int nLength = 0;
        int i = 0;
        while (i < str.Length)
        {
            // Surrogate pairs are measured and kept as one unit, so a cut never splits them. If
            // Encoding.Default is UTF-8, "aé" with nBytes 2 keeps "a", since é needs 2 bytes. An
            // nBytes of 0 or less gives an empty string.
            int nChar = char.IsSurrogatePair(str, i) ? 2 : 1;
            int nCharBytes = encoding.GetByteCount(str.Substring(i, nChar));
            if (nLength + nCharBytes > nBytes)
                break;
            nLength += nCharBytes;
            i += nChar;
        }
        return str.Substring(0, i);
    }

    // Waits in unscaled time (runs while Time.timeScale is 0).
    public static IEnumerator WaitForRealSecond(float time)
    {
        float fEnd = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < fEnd)
            yield return null;
    }
}
