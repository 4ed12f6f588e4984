using UnityEngine;

/// <summary>
/// MaxTextureSize is a static that is not readonly, so any code can change it at run time.
/// </summary>
public class Global
{
    // Size of a puzzle image (1024_ files); the code also knows 512 for small devices.
    public static int MaxTextureSize = 1024;
}
