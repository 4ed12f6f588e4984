// Stand-in for UnityEngine.SceneManagement.SceneManager, UnityEngine.Profiling.Profiler, AudioSource/AudioClip, Camera, Collider/BoxCollider, ParticleSystem (Unity engine): state kept, no device.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the frame's end: the scene's objects (all but DontDestroyOnLoad ones) go, then the host builds scene n.
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Returns the managed heap size from the .NET garbage collector, where Unity reports
        /// memory allocated by the engine itself.
        /// </summary>
        public static long GetTotalAllocatedMemory() { return GC.GetTotalMemory(false); }
        /// <summary>
        /// Gives 0 for anything but a Texture2D (width × height × 4 bytes); Unity reports the
        /// native memory of any object.
        /// </summary>
        public static int GetRuntimeMemorySize(Object o) { return o is Texture2D t ? t.ByteSize : 0; }
    }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored and no sample data is kept.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    // Keeps play state only; a clip that does not loop ends after its length (real time).
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        double m_StartTime, m_PausedAt;

        public AudioClip clip { get; set; }
        float m_Volume = 1f;
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool mute { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!loop && clip != null && clip.length > 0f && Time.s_Realtime - m_StartTime >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play() { Play(0UL); }
        public void Play(ulong delay)
        {
            m_Playing = true;
            m_Paused = false;
            // The delay is counted in samples of the clip's own frequency (44100 at 22050 Hz waits
            // 2 s), whereas Unity counts them at a fixed 44100 Hz.
            double delaySeconds = clip != null && clip.frequency > 0 ? (double)delay / clip.frequency : 0;
            m_StartTime = Time.s_Realtime + delaySeconds;
        }
        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Time.s_Realtime;
        }
        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartTime += Time.s_Realtime - m_PausedAt;
        }
        public void Stop() { m_Playing = false; m_Paused = false; }
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        // The active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                    if (o is Camera c && c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Orthographic: world units per screen pixel (the camera looks down +z; rotation ignored).
        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        /// <summary>
        /// The orthographic flag is never read, so this math is orthographic even when it is false;
        /// Unity projects through a perspective camera then.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(cam.x + (position.x - Screen.width * 0.5f) * k, cam.y + (position.y - Screen.height * 0.5f) * k, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float z = position.z - cam.z;
            float k = UnitsPerPixel;
            return new Vector3((position.x - cam.x) / k + Screen.width * 0.5f, (position.y - cam.y) / k + Screen.height * 0.5f, z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying { get { return m_Playing; } }
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }
}
