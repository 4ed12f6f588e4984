/*
 * Turns text commands into frames of simulated input and prints the screen as text. Run splits a
 * line on spaces and dispatches on its first word. Point commands feed synthetic touches, mouse
 * state and keys to Input.SetFrame and step Engine.Frame once per frame; commands naming a control
 * hand the change to Engine.Run and then step one frame. Tap keeps the time and place of the
 * previous point tap across calls so a quick repeat counts as a double tap, and Drag clears that
 * memory. Show walks the visible scene in order and lists texts, controls, images, previews,
 * playing sounds and puzzle pieces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// The touch screen and display stand-in: the player's commands become frames with touches, taps and keys,
// and `show` prints what the screen shows.
public class Host_Commands
{
    const float Frame_Time = 1.0f / 60.0f;
    /// <summary>
    /// Real time of the previous point tap, or -1 when none should count, as at start and after a
    /// point drag.
    /// </summary>
    float fLastTapTime = -1;
    Vector2 vLastTap;

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every system locale.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public bool Run(string line)
    {
        // Empty entries are dropped, so extra spaces do no harm and a blank line does nothing and
        // keeps reading.
        string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;

        switch (words[0])
        {
            case "quit":
                // Only quit returns false, which ends the caller's read loop.
                return false;
            case "wait":
                // Seconds become frames at 60 per second: wait 0.5 steps 30 frames, and wait 0.01
                // gives 0.6, rounded to 1 frame.
                Frames((int)Math.Round(F(words[1]) * 60));
                break;
            case "tap":
                // Three words are screen coordinates; otherwise the second word names a control,
                // as NAME, NAME#N or NAME=OPTION.
                if (words.Length == 3)
                    Tap(new Vector2(F(words[1]), F(words[2])));
                else
                    Tap(words[1]);
                break;
            case "drag":
                // Five words drag between two screen points; otherwise a named control is dragged
                // by the x and y offset that follows.
                if (words.Length == 5)
                    Drag(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[3]), F(words[4])));
                else
                    Drag(words[1], new Vector2(F(words[2]), F(words[3])));
                break;
            case "pinch":
                Pinch(new Vector2(F(words[1]), F(words[2])), F(words[3]));
                break;
            case "slide":
                Slide(words[1], F(words[2]));
                break;
            case "key":
                // The key is held for one frame with no touch; the name must match a KeyCode
                // member exactly, since Enum.Parse here is case-sensitive.
                Frame(new Touch[0], false, Vector3.zero, new KeyCode[] { (KeyCode)Enum.Parse(typeof(KeyCode), words[1]) });
                break;
            case "pick":
                // Everything after the command word is kept, spaces included, so a path may
                // contain spaces; a relative path resolves against the current directory.
                NativeGallery.NextPick = Path.GetFullPath(line.Trim().Substring(5).Trim());
                break;
            case "show":
                Show();
                break;
            default:
                // An unknown command is reported but still returns true, so reading goes on.
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    void Frame(Touch[] touches, bool isMouse, Vector3 mouse, KeyCode[] keys)
    {
        // The frame's input is set before the frame runs, so everything updated in that frame
        // reads the same input.
        Input.SetFrame(touches, isMouse, mouse, keys);
        Engine.Frame();
    }

    void Frames(int nCount)
    {
        // Each idle frame has no touches, the mouse up and no keys.
        for (int i = 0; i < nCount; i++)
            Frame(new Touch[0], false, Vector3.zero, new KeyCode[0]);
    }

    static Touch Finger(int nId, Vector2 pos, Vector2 delta, TouchPhase phase, int nTapCount)
    {
        Touch touch = new Touch();
        touch.fingerId = nId;
        touch.position = pos;
        touch.deltaPosition = delta;
        touch.phase = phase;
        touch.tapCount = nTapCount;
        return touch;
    }

    void Tap(Vector2 pos)
    {
        int nTapCount = 1;
        // The second tap counts as a double tap only within 0.5 s and 20 pixels of the previous
        // one: (100,100) then (110,105) after 0.3 s are 11.2 apart, so tapCount is 2. A third
        // quick tap also gets 2, never 3.
        if (fLastTapTime >= 0 && Time.realtimeSinceStartup - fLastTapTime < 0.5f && Vector2.Distance(pos, vLastTap) < 20)
            nTapCount = 2;
        fLastTapTime = Time.realtimeSinceStartup;
        vLastTap = pos;
        // Two frames: Began with the mouse down, then Ended with the mouse up, at the same spot.
        Frame(new Touch[] { Finger(0, pos, Vector2.zero, TouchPhase.Began, nTapCount) }, true, pos, new KeyCode[0]);
        Frame(new Touch[] { Finger(0, pos, Vector2.zero, TouchPhase.Ended, nTapCount) }, false, pos, new KeyCode[0]);
    }

    void Drag(Vector2 from, Vector2 to)
    {
        const int nSteps = 12;
        Frame(new Touch[] { Finger(0, from, Vector2.zero, TouchPhase.Began, 1) }, true, from, new KeyCode[0]);
        Vector2 prev = from;
        // Twelve even Moved frames, each delta being the move since the previous frame: from (0,0)
        // to (120,0) moves 10 per frame.
        for (int i = 1; i <= nSteps; i++)
        {
            Vector2 pos = Vector2.Lerp(from, to, (float)i / nSteps);
            Frame(new Touch[] { Finger(0, pos, pos - prev, TouchPhase.Moved, 1) }, true, pos, new KeyCode[0]);
            prev = pos;
        }
        Frame(new Touch[] { Finger(0, to, Vector2.zero, TouchPhase.Ended, 1) }, false, to, new KeyCode[0]);
        // Clearing the tap memory makes the next point tap a single tap.
        fLastTapTime = -1;
    }

    void Pinch(Vector2 center, float fFactor)
    {
        const int nSteps = 12;
        // The two fingers start 60 to either side of center and their spread scales with the
        // factor: factor 2 ends them 120 from center, 240 apart.
        Vector2 gap = new Vector2(60, 0);
        Touch[] touches = { Finger(0, center - gap, Vector2.zero, TouchPhase.Began, 1), Finger(1, center + gap, Vector2.zero, TouchPhase.Began, 1) };
        Frame(touches, true, center, new KeyCode[0]);
        for (int i = 1; i <= nSteps; i++)
        {
            // f and fPrev are the spread at this step and the one before, so each delta is only
            // the step's change: with factor 2, step 1 moves each finger 5 outward.
            float f = Mathf.Lerp(1, fFactor, (float)i / nSteps);
            float fPrev = Mathf.Lerp(1, fFactor, (float)(i - 1) / nSteps);
            touches = new Touch[] { Finger(0, center - gap * f, -gap * (f - fPrev), TouchPhase.Moved, 1), Finger(1, center + gap * f, gap * (f - fPrev), TouchPhase.Moved, 1) };
            Frame(touches, true, center, new KeyCode[0]);
        }
        touches = new Touch[] { Finger(0, center - gap * fFactor, Vector2.zero, TouchPhase.Ended, 1), Finger(1, center + gap * fFactor, Vector2.zero, TouchPhase.Ended, 1) };
        Frame(touches, false, center, new KeyCode[0]);
    }

    // Every object of the screen in scene order: roots in order, each with its children.
    static List<GameObject> Scene_Order(bool isActiveOnly)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject root in Engine.RootObjects())
            Walk(root.transform, list, isActiveOnly);
        return list;
    }

    static void Walk(Transform t, List<GameObject> list, bool isActiveOnly, Vector2 pos = default(Vector2))
    {
        // Only local positions are summed; parent rotation and scale are ignored.
        if (t.parent == null || t.parent.GetComponent<LayoutGroup>() == null)
            pos += (Vector2)t.localPosition;     // a layout group's children stand where its layout puts them
        // Returning before the loop drops the object's whole subtree; a zero x scale counts as
        // hidden.
        if (isActiveOnly && (!t.gameObject.activeInHierarchy || t.localScale.x == 0
            || (t is RectTransform && Off_Screen((RectTransform)t, pos))))
            return;     // not shown, or moved off the screen
        list.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++)
            Walk(t.GetChild(i), list, isActiveOnly, pos);
    }

    // no part of its rect (pivot at pos) on the screen
    static bool Off_Screen(RectTransform t, Vector2 pos)
    {
        // Off when the scaled rect misses the ±641 by ±361 box: a 100 by 50 rect with centered
        // pivot at (700,0) has min.x 650, beyond 641, so it is off screen.
        Vector2 size = Vector2.Scale(t.sizeDelta, t.localScale);
        Vector2 min = pos - Vector2.Scale(size, t.pivot);
        return min.x + size.x < -641 || min.x > 641 || min.y + size.y < -361 || min.y > 361;
    }

    // NAME, or NAME#N for the Nth element of that name in scene order; else the topmost (last) one.
    static GameObject Find(string name)
    {
        int nIndex = -1;
        int nSharp = name.LastIndexOf('#');
        // A '#' at the very start is kept as part of the name. The index counts from 0, so
        // Button_Start#1 is the second match, and an index past the end gives null.
        if (nSharp > 0)
        {
            nIndex = int.Parse(name.Substring(nSharp + 1));
            name = name.Substring(0, nSharp);
        }
        // Only objects that Walk counts as shown are searched, so a hidden control cannot be found
        // or tapped.
        List<GameObject> found = Scene_Order(true).FindAll(o => o.name == name);
        if (found.Count == 0)
            return null;
        if (nIndex < 0)
            return found[found.Count - 1];
        return nIndex < found.Count ? found[nIndex] : null;
    }

    void Tap(string name)
    {
        string option = null;
        int nEqual = name.IndexOf('=');
        // NAME=OPTION gives a dropdown its option index; a '=' at the very start stays part of the
        // name.
        if (nEqual > 0)
        {
            option = name.Substring(nEqual + 1);
            name = name.Substring(0, nEqual);
        }
        GameObject obj = Find(name);
        if (obj == null)
        {
            Console.WriteLine("no " + name + " on the screen");
            return;
        }
        // The components are read now and captured by the closure that runs later.
        Dropdown dropdown = obj.GetComponent<Dropdown>();
        Toggle toggle = obj.GetComponent<Toggle>();
        Button button = obj.GetComponent<Button>();
        Engine.Run(() =>    // on the frame loop, as a touch is: tasks the handlers start continue there
        {
            // Only one action happens, chosen in this order. A dropdown with no option, or an
            // object with none of these components, changes nothing, though a frame is still
            // stepped.
            if (dropdown != null && option != null)
                dropdown.value = int.Parse(option);
            else if (toggle != null)
            {
                // A toggle that is not interactable is left as it is.
                if (toggle.interactable)
                    toggle.isOn = !toggle.isOn;
            }
            else if (button != null)
                button.Press();
        });
        // One frame lets the handed-over change and what it starts run.
        Frames(1);
    }

    static Vector2 Screen_Position(Transform t)
    {
        Vector3 pos = Vector3.zero;
        // Local positions are summed up to the first Canvas ancestor and shifted by half the
        // screen: local (100,50) on a 1280 by 720 screen gives (740,410).
        for (; t != null && t.GetComponent<Canvas>() == null; t = t.parent)
            pos += t.localPosition;
        return new Vector2(pos.x + Screen.width * 0.5f, pos.y + Screen.height * 0.5f);
    }

    void Drag(string name, Vector2 delta)
    {
        GameObject obj = Find(name);
        EventTrigger trigger = obj != null ? obj.GetComponent<EventTrigger>() : null;
        if (trigger == null)
        {
            Console.WriteLine("no " + name + " to drag");
            return;
        }
        const int nSteps = 8;
        Vector2 from = Screen_Position(obj.transform);
        // One event object serves the whole drag: its position carries over between steps and
        // delta holds only the last step.
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = from;
        Engine.Run(() => trigger.OnBeginDrag(data));
        Frames(1);
        for (int i = 1; i <= nSteps; i++)
        {
            // Eight even steps: a delta of (80,0) moves 10 per step.
            Vector2 pos = from + delta * ((float)i / nSteps);
            data.delta = pos - data.position;
            data.position = pos;
            Engine.Run(() => trigger.OnDrag(data));
            Frames(1);
        }
        Engine.Run(() => trigger.OnEndDrag(data));
        Frames(1);
    }

    void Slide(string name, float fValue)
    {
        GameObject obj = Find(name);
        Slider slider = obj != null ? obj.GetComponent<Slider>() : null;
        if (slider == null)
        {
            Console.WriteLine("no " + name + " on the screen");
            return;
        }
        // The Slider clamps the value to its range and rounds it when wholeNumbers is set, so
        // slide Slider_BGM 1.5 leaves 1.
        Engine.Run(() => slider.value = fValue);
        Frames(1);
    }

    static string Value(float f)
    {
        // At most two decimals with no trailing zeros: 1.0 prints 1, 0.333 prints 0.33.
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }

    void Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("--- screen");
        foreach (GameObject obj in Scene_Order(true))
        {
            Text text = obj.GetComponent<Text>();
            // Line breaks are escaped so that each entry stays on one output line.
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                sb.AppendLine("Text " + obj.name + ": " + text.text.Replace("\n", "\\n").Replace("\r", ""));
            Button button = obj.GetComponent<Button>();
            if (button != null)
                sb.AppendLine("Button " + obj.name + (button.interactable ? "" : " (off)"));
            Slider slider = obj.GetComponent<Slider>();
            if (slider != null)
                sb.AppendLine("Slider " + obj.name + " = " + Value(slider.value));
            Toggle toggle = obj.GetComponent<Toggle>();
            if (toggle != null)
                sb.AppendLine("Toggle " + obj.name + " = " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " (off)"));
            Dropdown dropdown = obj.GetComponent<Dropdown>();
            if (dropdown != null)
                sb.AppendLine("Dropdown " + obj.name + " = " + dropdown.value + " " + (dropdown.options.Count > dropdown.value && dropdown.value >= 0 ? dropdown.options[dropdown.value].text : ""));
            Image icon = obj.GetComponent<Image>();
            // An image on a Selectable object is not listed again. Unity's overrideSprite returns
            // sprite when no override is set, so "swapped" appears only when an override is in
            // place.
            if (icon != null && icon.enabled && icon.color.a > 0 && obj.GetComponent<Selectable>() == null)
                sb.AppendLine("Image " + obj.name + (icon.overrideSprite != icon.sprite ? " swapped to " + icon.overrideSprite.name : ""));
            RawImage image = obj.GetComponent<RawImage>();
            // Only RawImages named Image_...Preview are listed, with their texture size.
            if (image != null && obj.name.StartsWith("Image_") && obj.name.EndsWith("Preview"))
                sb.AppendLine("Preview " + obj.name + ": " + image.texture.width + " x " + image.texture.height);
            Control_Floatting_Preview floating = obj.GetComponent<Control_Floatting_Preview>();
            if (floating != null)
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Preview {0} at {1} {2} size {3} {4}", obj.name,
                    Value(Screen_Position(obj.transform).x), Value(Screen_Position(obj.transform).y),
                    Value(floating.rectTransform.sizeDelta.x), Value(floating.rectTransform.sizeDelta.y)));
        }
        // Both music and effect sources are checked; only those playing and not muted are listed.
        if (Manager_Sound.Instance != null)     // the speaker: what plays, at what volume
            foreach (AudioSource source in Manager_Sound.Instance.BGMs.Concat(Manager_Sound.Instance.Effects))
                if (source.isPlaying && !source.mute)
                    sb.AppendLine("Sound " + source.name + " volume " + Value(source.volume));
        Manager_Stage stage = Manager_Stage.Instance;
        if (stage != null && stage.gameObject.activeInHierarchy)
        {
            foreach (Unit_Tile tile in stage.List_UnitTiles)
            {
                Vector3 screen = stage.Camera_Game.WorldToScreenPoint(tile.transform.position);
                if (screen.z > 1000)
                    continue;   // beyond the camera's far clip plane: not drawn
                // Each line gives the piece's screen point and its place's screen point, the
                // latter mapped through the piece's parent.
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "Piece {0} at {1} {2} place {3} {4}{5}", tile.name,
                    Value(screen.x), Value(screen.y),
                    Value(stage.Camera_Game.WorldToScreenPoint(tile.transform.parent.TransformPoint(tile.Position_Place)).x),
                    Value(stage.Camera_Game.WorldToScreenPoint(tile.transform.parent.TransformPoint(tile.Position_Place)).y),
                    tile.IsPlaced ? " placed" : ""));
            }
        }
        sb.Append("---");
        Console.WriteLine(sb.ToString());
    }
}
