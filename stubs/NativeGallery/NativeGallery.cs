// Stand-in for NativeGallery (yasirkula's Native Gallery plugin): the gallery picks the file the host's `pick` named (NextPick); loads it scaled to maxSize.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    public struct ImageProperties
    {
        public readonly int width;
        public readonly int height;
        public readonly string mimeType;

        public ImageProperties(int width, int height, string mimeType)
        {
            this.width = width;
            this.height = height;
            this.mimeType = mimeType;
        }
    }

    // Stand-in only: the file the player picks next (set by the host's `pick FILE`); null = the player cancels.
    public static string NextPick;

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = NextPick;
        NextPick = null;
        MainThreadQueue.Later(() => callback(path));
        return Permission.Granted;
    }

    public static ImageProperties GetImageProperties(string imagePath)
    {
        using (FileStream stream = File.OpenRead(imagePath))
        {
            byte[] head = new byte[4];
            stream.Read(head, 0, 4);
            string mime = head[0] == 0x89 && head[1] == 'P' ? "image/png" : head[0] == 0xFF && head[1] == 0xD8 ? "image/jpeg"
                : head[0] == 'G' && head[1] == 'I' ? "image/gif" : head[0] == 'B' && head[1] == 'M' ? "image/bmp" : null;
            stream.Position = 0;
            StbImageSharp.ImageInfo? info = StbImageSharp.ImageInfo.FromStream(stream);
            return info == null ? new ImageProperties(0, 0, mime) : new ImageProperties(info.Value.Width, info.Value.Height, mime);
        }
    }

    // Loads the image; if its larger side exceeds maxSize it is resampled (nearest pixel) down to maxSize.
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true)
    {
        if (!File.Exists(imagePath))
            return null;
        Texture2D source = new Texture2D(2, 2);
        source.LoadImage(File.ReadAllBytes(imagePath));
        int larger = Mathf.Max(source.width, source.height);
        if (maxSize <= 0 || larger <= maxSize)
            return source;
        int w = Mathf.Max(1, source.width * maxSize / larger), h = Mathf.Max(1, source.height * maxSize / larger);
        Color[] from = source.GetPixels();
        Color[] to = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                to[y * w + x] = from[(y * source.height / h) * source.width + x * source.width / w];
        Texture2D result = new Texture2D(w, h);
        result.SetPixels(to);
        result.Apply();
        Object.DestroyImmediate(source);
        return result;
    }
}
