using UnityEngine;

public class Util_Platform
{
    // Is the phone playing other music (then the game's BGM stays off)?
    public static bool IsMusicPlaying()
    {
        // This works only in an Android player, because each call goes through JNI. The using
        // blocks dispose of each Java reference.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject audioManager = activity.Call<AndroidJavaObject>("getSystemService", "audio"))
        {
            return audioManager.Call<bool>("isMusicActive");
        }
    }
}
