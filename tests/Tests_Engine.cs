/*
 * Drives game components in-process, one Engine.Frame at a time, sampling positions, angles,
 * scales and states between frames. The first test records how far two sample components go over
 * 90 frames and how far back they come over the next 110. The second builds a floating preview
 * with the child its size trigger needs and toggles it twice. It must still be hidden 5 frames
 * after opening, fully shown at unit scale and idle after 65, and back at zero scale 65 frames
 * after closing.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's code on the engine stand-in: frames, coroutines, tweens.
public class Tests_Engine
{
    [Fact]
    public void J21_Samples_Move_And_Rotate_Back_And_Forth()
    {
        Game_Engine.Reset();
        MoveSample move = Game_Engine.Make<MoveSample>("MoveSample");
        RotateSample rotate = Game_Engine.Make<RotateSample>("RotateSample");

        float fMaxX = 0, fMaxAngle = 0;
        for (int i = 0; i < 90; i++)
        {
            Engine.Frame();
            fMaxX = Mathf.Max(fMaxX, move.transform.localPosition.x);
            fMaxAngle = Mathf.Max(fMaxAngle, rotate.transform.localEulerAngles.x);
        }
        // The minimum search starts from the maxima, so it only finds values reached after frame
        // 90.
        float fMinX = fMaxX, fMinAngle = fMaxAngle;
        for (int i = 0; i < 110; i++)
        {
            Engine.Frame();
            fMinX = Mathf.Min(fMinX, move.transform.localPosition.x);
            fMinAngle = Mathf.Min(fMinAngle, rotate.transform.localEulerAngles.x);
        }
        // x must peak close to 2 and the angle close to 90 before both come back near 0. The
        // ranges leave room for the step of a single frame.
        Assert.InRange(fMaxX, 1.95f, 2.01f);
        Assert.InRange(fMaxAngle, 89f, 90.5f);
        Assert.InRange(fMinX, -0.01f, 0.1f);
        Assert.InRange(fMinAngle, -0.5f, 3f);
    }

    [Fact]
    public void J11_Floating_Preview_Opens_And_Closes_Over_Frames()
    {
        Game_Engine.Reset();
        Control_Floatting_Preview preview = null;
        Engine.Run(() =>
        {
            GameObject obj = new GameObject("Floating_Preview", typeof(RectTransform));
            // The object is kept inactive until rectTransform and Trigger_Size_Change are
            // assigned, so the component's activation code sees both set.
            obj.SetActive(false);
            preview = obj.AddComponent<Control_Floatting_Preview>();
            preview.rectTransform = (RectTransform)obj.transform;
            GameObject sizer = new GameObject("Button_Sizer", typeof(RectTransform));
            sizer.transform.SetParent(obj.transform);
            preview.Trigger_Size_Change = sizer.AddComponent<EventTrigger_Size_Change>();
            obj.SetActive(true);
        });
        Engine.Frame();
        preview.Reset();

        preview.OnOff();
        Game_Engine.Frames(5);
        // After 5 frames the opening is still under way, so IsShow is false.
        Assert.False(preview.IsShow);
        Game_Engine.Frames(60);
        Assert.True(preview.IsShow);
        Assert.Equal(Vector3.one, preview.transform.localScale);
        Assert.Equal(State_Floating_Preview.Idle, preview.Current_State);

        preview.OnOff();
        // The same 65 frames close it again, ending at zero scale.
        Game_Engine.Frames(65);
        Assert.False(preview.IsShow);
        Assert.Equal(Vector3.zero, preview.transform.localScale);
    }
}
