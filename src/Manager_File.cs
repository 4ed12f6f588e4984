/*
 * Static wrappers over System.IO that place every file name under Application.persistentDataPath.
 * Writes replace existing files, and Load_String throws when the file is missing, so callers test
 * Exist first. Textures are saved as PNG or JPG bytes and loaded back as readable textures.
 * Load_ResourceTexture reads from Resources instead.
 */
using UnityEngine;
using System.IO;

// Files in Application.persistentDataPath (and images bundled in Resources).
public class Manager_File
{
    public static string GetPath(string fileName)
    {
        // Path.Combine returns fileName unchanged when it is an absolute path.
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    public static bool Exist(string fileName)
    {
        return File.Exists(GetPath(fileName));
    }

    public static void Delete(string fileName)
    {
        // Deleting a file that does not exist does nothing.
        if (Exist(fileName))
            File.Delete(GetPath(fileName));
    }

    public static void Write_AllBytes(string fileName, byte[] bytes)
    {
        File.WriteAllBytes(GetPath(fileName), bytes);
    }

    public static void Save_String(string fileName, string text)
    {
        File.WriteAllText(GetPath(fileName), text);
    }

    public static string Load_String(string fileName)
    {
        return File.ReadAllText(GetPath(fileName));
    }

    public static void Write_TexturePng(string fileName, Texture2D texture)
    {
        Write_AllBytes(fileName, texture.EncodeToPNG());
    }

    public static void Write_TextureJPG(string fileName, Texture2D texture, int quality)
    {
        Write_AllBytes(fileName, texture.EncodeToJPG(quality));
    }

    // A readable texture from a file, null when there is no such file.
    public static Texture2D Load_Texture_Readable(string fileName)
    {
        if (!Exist(fileName))
            return null;

        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the image and
        // leaves it readable.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(GetPath(fileName)));
        return texture;
    }

    public static Texture2D Load_ResourceTexture(string path)
    {
        // The path is relative to a Resources folder and has no extension; the result is null when
        // nothing is found.
        return Resources.Load<Texture2D>(path);
    }
}
