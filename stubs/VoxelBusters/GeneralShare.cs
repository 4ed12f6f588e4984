// Stand-in for VoxelBusters.NativePlugins.GeneralShare (VoxelBusters native plugins): the share sheet writes share.png / share.txt into persistentDataPath and prints the text.
using System;
using System.IO;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class GeneralShare
    {
        public void shareImageWithText(string title, string text, Texture2D image)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "share.png"), image.EncodeToPNG());
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "share.txt"), text);
            Console.WriteLine("share " + text.Replace("\r", "").Replace("\n", "\\n"));
        }
    }
}
