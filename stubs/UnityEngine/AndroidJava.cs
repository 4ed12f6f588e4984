// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass / AndroidJavaRunnable (Unity's Java bridge): the phone's answers, plus the main-thread queue plugin callbacks come back on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        /// <summary>
        /// No Java object is created and the constructor arguments are ignored, while Unity's
        /// constructor creates an instance of the named Java class with those arguments.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args, typeof(void)); }
        public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args, typeof(T)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, typeof(void)); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args, typeof(T)); }
        public T Get<T>(string fieldName) { return (T)Invoke(fieldName, new object[0], typeof(T)); }
        public T GetStatic<T>(string fieldName) { return (T)Invoke(fieldName, new object[0], typeof(T)); }
        /// <summary>
        /// Does nothing here, while Unity's Dispose releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }

        // The phone: what each Java class answers.
        object Invoke(string name, object[] args, Type type)
        {
            switch (className + "." + name)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return new AndroidJavaObject("android.app.Activity");
                // The runnable runs at once on the calling thread, rather than later on Android's
                // UI thread as in Unity.
                case "android.app.Activity.runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    return null;
                case "android.app.Activity.moveTaskToBack":
                    return true;
                case "com.quadatro.consent.PluginAdmobConsent.Instance":
                    return new AndroidJavaObject("com.quadatro.consent.PluginAdmobConsent");
                case "com.quadatro.consent.PluginAdmobConsent.setContext":
                case "com.quadatro.consent.PluginAdmobConsent.Load_ConsentForm":
                    // JIGSAW_CONSENT is STATUS,isEEA[,CHOICE]: start-up answers the status, the form the player's choice.
                    string[] consent = (Environment.GetEnvironmentVariable("JIGSAW_CONSENT") ?? "").Split(',');
                    if (consent.Length < 2)
                        consent = new[] { "PERSONALIZED", "false" };
                    string status = consent[0] + "," + consent[1];
                    if (name == "Load_ConsentForm")
                    {
                        status = (consent.Length > 2 ? consent[2] : "PERSONALIZED") + "," + consent[1];
                        Console.WriteLine("consent form: " + status);     // the form on the screen, and the player's answer
                    }
                    MainThreadQueue.Later(() => UnitySendMessage("AdmobConsent", "Recv_ConsentStatus", status));
                    return null;
            }
            // Any call not matched above never reaches Java: it gives a new placeholder object,
            // null, or the type's default value (0, false). Unity would instead call the real Java
            // member and throw if the class has no such method or field.
            if (type == typeof(AndroidJavaObject))
                return new AndroidJavaObject("java.lang.Object");
            return type == typeof(void) || !type.IsValueType ? null : Activator.CreateInstance(type);
        }

        static void UnitySendMessage(string objectName, string methodName, string message)
        {
            GameObject target = GameObject.Find(objectName);
            if (target == null)
                Console.Error.WriteLine("UnitySendMessage: object " + objectName + " not found");
            else
                target.SendMessage(methodName, message);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Plugin callbacks (UnitySendMessage, SDK events) reach game code on a later frame, on the main thread.
    internal sealed class MainThreadQueue : MonoBehaviour
    {
        static MainThreadQueue runner;
        readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
        int frame;

        public static void Later(Action action)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("MainThreadQueue");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<MainThreadQueue>();
            }
            runner.queue.Add(new KeyValuePair<int, Action>(runner.frame, action));
        }

        void Update()
        {
            List<KeyValuePair<int, Action>> due = queue.FindAll(item => item.Key < frame);
            queue.RemoveAll(item => item.Key < frame);
            foreach (KeyValuePair<int, Action> item in due)
            {
                try { item.Value(); }
                catch (Exception e) { Console.Error.WriteLine(e); }
            }
        }

        void LateUpdate() { frame++; }
    }
}
