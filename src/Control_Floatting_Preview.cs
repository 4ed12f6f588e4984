/*
 * Shows the puzzle texture in a floating panel that opens, closes and is resized through a small
 * state machine. Set_Next_State only reserves a state. LateUpdate runs the current state's
 * per-frame method and applies the reservation once neither busy flag is set. Change_State starts
 * the old state's exit coroutine, then finds methods named after the new state (for example
 * "Open_Enter") by reflection and starts its enter coroutine. Open and Close scale the panel with
 * a 0.6 s tween, then reserve Idle. Init leaves the panel at zero scale, so it stays hidden until
 * Open runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Reflection;

public class Control_Floatting_Preview : MonoBehaviour
{
    // 상태 패턴 구현용 (callEnter, callUpdate, callExit) 예약값
    public State_Floating_Preview Prev_State = State_Floating_Preview.None;
    public State_Floating_Preview Current_State = State_Floating_Preview.None;
    /// <summary>
    /// None means nothing is pending; any other value is applied by LateUpdate once neither busy
    /// flag is set.
    /// </summary>
    public State_Floating_Preview Reserved_State = State_Floating_Preview.None;
    /// <summary>
    /// Change_State binds these to the current state's methods by name; each is null when the state
    /// has no such method, as for Idle and Change_Size here.
    /// </summary>
    protected Delegate_FSM callEnter;
    protected Delegate_FSM_Update callUpdate;
    protected Delegate_FSM callExit;

    /// <summary>
    /// An enter coroutine sets this while its tween runs; while either flag is true, LateUpdate
    /// holds the reserved state back, so an open or close is never cut short.
    /// </summary>
    public bool IsProcessingEnter = false;
    public bool IsProcessingExit = false;

    public RawImage Image_Preview;
    public Button Button_Close;
    public Button Button_Sizer;
    public EventTrigger_Size_Change Trigger_Size_Change;
    public RectTransform rectTransform;

    public Manager_Stage Control;
    
    //처음 자리 위치
    public Vector3 OriginPos;
    public bool IsShow = false;
    // Use this for initialization
    void Start()
    {
        OriginPos = transform.localPosition;
        // Gives the resize handle a back-reference so its drags can reserve states and set this
        // panel's size.
        Trigger_Size_Change.Control_Preview = this;
        IsShow = false;
    }

    public void Init(Manager_Stage control)
    {
        Control = control;
        Image_Preview.texture = control.StageInfo.Data_Puzzle.Texture_Puzzle;
        // Starts fully shrunk so the first Open tween grows the panel from nothing.
        transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
    }
    // 상태 예약
    public virtual void Set_Next_State(State_Floating_Preview state) 
    {
        // Reserving the state that is already running is ignored; otherwise a later call before
        // the next LateUpdate replaces an earlier one, so Open followed by OnClick_Close in one
        // frame ends in Close.
        if (state == Current_State)
            return;
        Reserved_State = state;
    }

    void LateUpdate()
    {
        // Runs after all Update calls; the current state's per-frame method, if any, runs before
        // any transition.
        if (callUpdate != null)
            callUpdate();

        // 현재 실행중인 상태에 문제가 없으면 다음 예약 상태로 바꿔준다.
        if (Reserved_State != State_Floating_Preview.None && !IsProcessingEnter && !IsProcessingExit)
            Change_State(Reserved_State);
    }

    public void Reset()
    {
        transform.localScale = Vector3.zero;
        // Restores the default 256x256 size and corner position at zero scale, so the panel is
        // hidden.
        rectTransform.sizeDelta = new Vector2(256, 256);
        rectTransform.localPosition = new Vector2(-580.0f, 320.0f);

        Prev_State = State_Floating_Preview.None;
        Current_State = State_Floating_Preview.None;
        Reserved_State = State_Floating_Preview.None;

        // Cancels any scale tween still running on this object.
        iTween.Stop(gameObject);
        IsShow = false;
    }

    public void Off()
    {
        if (IsShow)
        {
            Set_Next_State(State_Floating_Preview.Close);
        }
    }
    public void OnOff()
    {
        if (!IsShow)
        {
            Set_Next_State(State_Floating_Preview.Open);
        }
        else
        {
            Set_Next_State(State_Floating_Preview.Close);
        }
    }

    /// <summary>
    /// The exit coroutine is started before the delegates are rebound, so it belongs to the
    /// previous state, for example Open_Exit when moving from Open to Idle. Methods are looked up
    /// by name on the runtime type, public or not, and a missing name leaves that delegate null.
    /// </summary>
    protected void Change_State(State_Floating_Preview state)
    {
        if (callExit != null)
            StartCoroutine( callExit());

        Prev_State = Current_State;
        Current_State = state;

        MethodInfo method_enter = GetType().GetMethod(Current_State.ToString() + "_Enter", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        MethodInfo method_update = GetType().GetMethod(Current_State.ToString() + "_Update", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        MethodInfo method_exit = GetType().GetMethod(Current_State.ToString() + "_Exit", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

        if (method_enter != null)
            callEnter = (Delegate_FSM)Delegate.CreateDelegate(typeof(Delegate_FSM), this, Current_State.ToString() + "_Enter");
        else callEnter = null;

        if (method_exit != null)
            callExit = (Delegate_FSM)Delegate.CreateDelegate(typeof(Delegate_FSM), this, Current_State.ToString() + "_Exit");
        else callExit = null;

        if (method_update != null)
            callUpdate = (Delegate_FSM_Update)Delegate.CreateDelegate(typeof(Delegate_FSM_Update), this, Current_State.ToString() + "_Update");
        else callUpdate = null;

        if (callEnter != null)
            StartCoroutine( callEnter());

        // Clears the reservation only when it is the state just entered, so a reservation made by
        // the exit or enter step before its first yield is kept.
        if (state == Reserved_State)
            Reserved_State = State_Floating_Preview.None;  // <- 이때만 다른 상태 전이 가능
    }

    public void OnClick_Close()
    {
        Set_Next_State(State_Floating_Preview.Close);
    }

    IEnumerator Close_Enter()
    {
        IsProcessingEnter = true;
        // A centred pivot makes the scale tween shrink toward the panel's middle.
        Util.SetPivot(rectTransform, Vector2.one * 0.5f);
        yield return 0;

        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.6f, "easetype", iTween.EaseType.easeInOutBack,
        "ignoretimescale", true));
        // Waits the same 0.6 s as the tween before clearing the busy flag and marking the panel as
        // hidden.
        yield return new WaitForSeconds(0.6f);
        yield return 0;

        IsProcessingEnter = false;
        IsShow = false;
        // Reserves Idle; LateUpdate applies it now that IsProcessingEnter is false.
        Set_Next_State(State_Floating_Preview.Idle);
    }

    IEnumerator Close_Exit()
    {
        // Stops the scale tween only if an enter step is still flagged as running.
        if (IsProcessingEnter)
        {
            iTween.Stop(this.gameObject);
        }
        yield return 0;
    }
    IEnumerator Open_Enter()
    {
        IsProcessingEnter = true;
        Util.SetPivot(rectTransform, Vector2.one * 0.5f);
        yield return 0;

        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.6f, "easetype", iTween.EaseType.easeInOutBack, 
            "ignoretimescale", true));
        yield return new WaitForSeconds(0.6f);

        yield return 0;
        // After the panel grows, the pivot moves to the top-left corner; the resize handle
        // measures width and height from that corner.
        Util.SetPivot(rectTransform, new Vector2(0.0f, 1.0f));
        IsProcessingEnter = false;
        IsShow = true;
        Set_Next_State(State_Floating_Preview.Idle);
    }
    IEnumerator Open_Exit()
    {
        if (IsProcessingEnter)
        {
            iTween.Stop(this.gameObject);
        }
       yield return 0;
    }
}

public enum State_Floating_Preview
{
    None,
    Idle,
    Open,
    Close,
    Change_Size,
}
