// Stand-in for iTween (Bob Berkebile's tween library): a component on the target that moves/scales/rotates/colours it over simulated time (linear easing).
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only some of iTween's ease type names exist here, and none of them changes the motion.
    /// </summary>
    public enum EaseType { easeInQuart, easeOutSine, easeOutExpo, easeInOutExpo, easeOutCirc, easeInBack, easeOutBack, easeInOutBack, easeOutBounce, linear }
    public enum LoopType { none, loop, pingPong }
    public enum NamedValueColor { _Color, _TintColor }

    private Hashtable args;
    private string type, method;
    private float time, delay, delayLeft, runningTime, percentage;
    private bool isRunning, isLooping, reverse, useRealTime, disposed;
    private LoopType loopType;
    private Vector3 from, to, previous;
    private Graphic graphic;
    private Renderer colorRenderer;
    private string colorName;
    private Color graphicFrom, graphicTo, rendererFrom, rendererTo;

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hashTable = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length - 1; i += 2)
            hashTable.Add(args[i], args[i + 1]);
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        FadeTo(target, Hash("alpha", alpha, "time", time));
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (args.Contains("amount")) { args["a"] = args["amount"]; args.Remove("amount"); }
        else if (args.Contains("alpha")) { args["a"] = args["alpha"]; args.Remove("alpha"); }
        ColorTo(target, args);
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            for (int i = 0; i < target.transform.childCount; i++)
            {
                Hashtable argsCopy = (Hashtable)args.Clone();
                argsCopy["ischild"] = true;
                ColorTo(target.transform.GetChild(i).gameObject, argsCopy);
            }
        }
        if (!args.Contains("easetype"))
            args.Add("easetype", EaseType.linear);
        Launch(target, args, "color", "to");
    }

    // Removes every tween of the object (not of its children).
    public static void Stop(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>())
            item.Dispose();
    }

    // Numbers become floats and keys lower case, as iTween does.
    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value;
            if (value is int || value is double)
                value = Convert.ToSingle(value);
            clean[item.Key.ToString().ToLower()] = value;
        }
        return clean;
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.Init(CleanArgs(args), type, method);
    }

    private void Init(Hashtable args, string type, string method)
    {
        this.args = args;
        this.type = type;
        this.method = method;
        time = args.Contains("time") ? (float)args["time"] : 1f;
        delay = delayLeft = args.Contains("delay") ? (float)args["delay"] : 0f;
        useRealTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
        loopType = LoopType.none;
        if (args["looptype"] is LoopType)
            loopType = (LoopType)args["looptype"];
        else if (args.Contains("looptype"))
            Enum.TryParse(args["looptype"].ToString(), true, out loopType);
        // easetype is accepted and ignored: every tween runs linear.
    }

    private void Update()
    {
        if (args == null)
        {
            Destroy(this);  // a copy made by Instantiate: its tween is not carried over
            return;
        }
        if (disposed)
            return;
        if (!isRunning)
        {
            delayLeft -= Time.deltaTime;
            if (delayLeft > 0)
                return;
            TweenStart();
        }
        if (reverse ? percentage > 0 : percentage < 1)
        {
            Apply();
            runningTime += useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
            percentage = reverse ? 1 - runningTime / time : runningTime / time;
        }
        else
        {
            TweenComplete();
        }
    }

    /// <summary>
    /// Unlike iTween, which sends the onstart callback when a tween starts and onupdate on each
    /// step, this stub sends neither; only oncomplete is called, from TweenComplete.
    /// </summary>
    private void TweenStart()
    {
        if (!isLooping)
        {
            ConflictCheck();
            GenerateTargets();
        }
        isRunning = true;
    }

    private void TweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1 : 0;
        Apply();
        if (loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            if (loopType == LoopType.loop)
            {
                percentage = 0;
                Apply();
            }
            else
            {
                reverse = !reverse;
            }
            runningTime = 0;
            delayLeft = delay;
            isLooping = true;
        }
        CallBack("oncomplete");
    }

    // A newer tween of the same kind replaces a running one, as iTween does.
    private void ConflictCheck()
    {
        foreach (iTween item in GetComponents<iTween>())
        {
            if (item != this && item.isRunning && !item.disposed && item.type == type && item.method == method)
                item.Dispose();
        }
    }

    private void GenerateTargets()
    {
        Transform t = transform;
        bool isLocal = args.Contains("islocal") && (bool)args["islocal"];
        switch (type + method)
        {
            case "moveto":
                from = to = isLocal ? t.localPosition : t.position;
                if (args.Contains("position"))
                    to = (Vector3)args["position"];
                else
                    to = ReadXYZ(to, false);
                break;
            case "moveby":
                from = previous = Vector3.zero;
                to = args.Contains("amount") ? (Vector3)args["amount"] : ReadXYZ(Vector3.zero, true);
                break;
            case "rotateby":
                from = previous = Vector3.zero;
                to = (args.Contains("amount") ? (Vector3)args["amount"] : ReadXYZ(Vector3.zero, true)) * 360f;
                break;
            case "scaleto":
                from = to = t.localScale;
                if (args.Contains("scale"))
                    to = (Vector3)args["scale"];
                else
                    to = ReadXYZ(to, false);
                break;
            // iTween tweens the colour of every material on the renderer, while this stub reads
            // and sets the colour of one material instance only (or a sprite's tint), and also
            // tweens a UI Graphic's colour.
            case "colorto":
                graphic = GetComponent<Graphic>();
                colorRenderer = GetComponent<Renderer>();
                colorName = args.Contains("namedcolorvalue") ? args["namedcolorvalue"].ToString() : NamedValueColor._Color.ToString();
                if (graphic != null)
                    graphicTo = ColorTarget(graphicFrom = graphic.color);
                if (colorRenderer != null)
                    rendererTo = ColorTarget(rendererFrom = RendererColor());
                break;
        }
    }

    private Vector3 ReadXYZ(Vector3 v, bool add)
    {
        if (args.Contains("x")) v.x = (add ? v.x : 0) + (float)args["x"];
        if (args.Contains("y")) v.y = (add ? v.y : 0) + (float)args["y"];
        if (args.Contains("z")) v.z = (add ? v.z : 0) + (float)args["z"];
        return v;
    }

    private Color ColorTarget(Color c)
    {
        if (args.Contains("color"))
            c = (Color)args["color"];
        else
        {
            if (args.Contains("r")) c.r = (float)args["r"];
            if (args.Contains("g")) c.g = (float)args["g"];
            if (args.Contains("b")) c.b = (float)args["b"];
        }
        if (args.Contains("a")) c.a = (float)args["a"];
        return c;
    }

    // A sprite's _Color is its tint colour; other renderers keep the named colour in their material.
    private Color RendererColor()
    {
        SpriteRenderer sprite = colorRenderer as SpriteRenderer;
        if (sprite != null && colorName == "_Color")
            return sprite.color;
        return colorRenderer.material.GetColor(colorName);
    }

    private void SetRendererColor(Color c)
    {
        SpriteRenderer sprite = colorRenderer as SpriteRenderer;
        if (sprite != null && colorName == "_Color")
            sprite.color = c;
        else
            colorRenderer.material.SetColor(colorName, c);
    }

    private void Apply()
    {
        float p = percentage;
        Transform t = transform;
        Vector3 value = from + (to - from) * p;
        bool isLocal = args.Contains("islocal") && (bool)args["islocal"];
        switch (type + method)
        {
            case "moveto":
                if (isLocal) t.localPosition = value; else t.position = value;
                break;
            case "moveby":
                t.Translate(value - previous, Space.Self);
                previous = value;
                break;
            case "rotateby":
                t.Rotate(value - previous, Space.Self);
                previous = value;
                break;
            case "scaleto":
                t.localScale = value;
                break;
            case "colorto":
                if (graphic != null)
                    graphic.color = Lerp(graphicFrom, graphicTo, p);
                if (colorRenderer != null)
                    SetRendererColor(Lerp(rendererFrom, rendererTo, p));
                break;
        }
    }

    private static Color Lerp(Color a, Color b, float p)
    {
        return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
    }

    private void CallBack(string callbackType)
    {
        if (!args.Contains(callbackType) || args.Contains("ischild"))
            return;
        GameObject target = args.Contains(callbackType + "target") ? (GameObject)args[callbackType + "target"] : gameObject;
        string name = args[callbackType] as string;
        if (name != null)
            target.SendMessage(name, args[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
        else
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Dispose();
        }
    }

    private void Dispose()
    {
        disposed = true;
        isRunning = false;
        Destroy(this);
    }
}
