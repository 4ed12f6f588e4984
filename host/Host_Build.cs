/*
 * Builds scene objects in code. Obj creates an object with a RectTransform, sets its active state
 * and parents it, and every object helper here goes through it, Add putting one component on the
 * result. Art hands out one white sprite per art name and caches it in a static dictionary, so
 * repeated names share a sprite. Blank and Raw make a fresh texture on every call. Button attaches
 * its click handler by target object and method name through AddPersistentListener. Position and
 * Size then place or size a component's transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// What the editor did: objects, components, blank art and the buttons' wiring, made in code.
public static class Host_Build
{
    /// <summary>
    /// Sprites by art name, shared by every call to Art for the life of the process; nothing here
    /// removes an entry.
    /// </summary>
    static Dictionary<string, Sprite> dicSprites = new Dictionary<string, Sprite>();

    public static GameObject Obj(string name, Transform parent, bool isActive = true)
    {
        // Asking for a RectTransform at creation is what lets Size, Canvas and the RectTransform
        // casts in the scene builders work on every object made here.
        GameObject obj = new GameObject(name, typeof(RectTransform));
        obj.SetActive(isActive);
        // With worldPositionStays false the object keeps its local position, rotation and scale
        // rather than being moved to hold its world place; a null parent leaves it a root object.
        if (parent != null)
            obj.transform.SetParent(parent, false);
        return obj;
    }

    public static T Add<T>(string name, Transform parent, bool isActive = true) where T : Component
    {
        return Obj(name, parent, isActive).AddComponent<T>();
    }

    // A blank texture: the placeholder for missing art.
    public static Texture2D Blank(string name, int nSize = 4)
    {
        Texture2D tex = new Texture2D(nSize, nSize);
        Color[] colors = new Color[nSize * nSize];
        // Every pixel is white, so an Image or RawImage tint shows unchanged; the default size 4
        // gives 16 pixels.
        for (int i = 0; i < colors.Length; i++)
            colors[i] = Color.white;
        tex.SetPixels(colors);
        // Apply is needed for the SetPixels data to reach the texture that is drawn.
        tex.Apply();
        tex.name = name;
        return tex;
    }

    public static Sprite Art(string name)
    {
        Sprite spr;
        // A cached sprite that has been destroyed compares equal to null under Unity's object
        // rules, so it is rebuilt rather than returned.
        if (!dicSprites.TryGetValue(name, out spr) || spr == null)
        {
            Texture2D tex = Blank(name);
            // The sprite covers the whole texture with its pivot at the center.
            spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            spr.name = name;
            dicSprites[name] = spr;
        }
        return spr;
    }

    public static Text Text(string name, Transform parent, string text = "", bool isActive = true)
    {
        Text t = Add<Text>(name, parent, isActive);
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, string art = "ui_panel", bool isActive = true)
    {
        Image img = Add<Image>(name, parent, isActive);
        img.sprite = Art(art);
        return img;
    }

    public static RawImage Raw(string name, Transform parent, bool isActive = true)
    {
        RawImage raw = Add<RawImage>(name, parent, isActive);
        raw.texture = Blank(name);
        return raw;
    }

    // A button wired to the handler its name says, as the editor's persistent listener.
    public static Button Button(string name, Transform parent, Object target, string method, params object[] args)
    {
        GameObject obj = Obj(name, parent);
        obj.AddComponent<Image>().sprite = Art("ui_button");
        Button button = obj.AddComponent<Button>();
        // With a null target the button gets no click handler, as for the popups' Button_Yes and
        // Button_No.
        if (target != null)
            button.onClick.AddPersistentListener(target, method, args);
        return button;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn = false)
    {
        GameObject obj = Obj(name, parent);
        obj.AddComponent<Image>().sprite = Art("ui_toggle");
        Toggle toggle = obj.AddComponent<Toggle>();
        toggle.isOn = isOn;
        return toggle;
    }

    public static Slider Slider(string name, Transform parent, float fMin, float fMax, bool isWhole, bool isActive = true)
    {
        Slider slider = Add<Slider>(name, parent, isActive);
        slider.minValue = fMin;
        slider.maxValue = fMax;
        slider.wholeNumbers = isWhole;
        return slider;
    }

    public static Scrollbar Scrollbar(string name, Transform parent)
    {
        return Add<Scrollbar>(name, parent);
    }

    public static Canvas Canvas(string name, Transform parent, bool isActive = true)
    {
        Canvas canvas = Add<Canvas>(name, parent, isActive);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
        return canvas;
    }

    public static AudioSource Audio(string name, Transform parent, int nSamples)
    {
        AudioSource source = Add<AudioSource>(name, parent);
        // A mono, non-streamed clip of nSamples samples at 44100 per second: passing 44100 gives a
        // one-second clip.
        source.clip = AudioClip.Create(name, nSamples, 1, 44100, false);
        return source;
    }

    public static void Position(Component c, float x, float y)
    {
        // Local position relative to the parent, with z always 0.
        c.transform.localPosition = new Vector3(x, y, 0);
    }

    public static void Size(Component c, float w, float h)
    {
        ((RectTransform)c.transform).sizeDelta = new Vector2(w, h);
    }
}
