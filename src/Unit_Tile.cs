/*
 * Drives one puzzle piece through pick-up, drag, drop and placement, and moves its whole group
 * with it. A state is only reserved through Set_Next_State. LateUpdate runs the current update
 * handler, then switches to the reserved state unless an enter routine holds IsProcessingEnter or
 * IsProcessingExit. Change_State finds each state's Enter, Update and Exit methods by name through
 * reflection. While a Data_Touch is set, Update makes the piece follow that finger. Snaps, side
 * moves and placement move the transform at once and animate only the sprite's local offset back
 * to zero, while lifting changes just the sprite's z.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Change_State looks up handler methods named after these values, such as Move_Up_Enter, so
/// renaming a value cuts it off from its handlers without any error.
/// </summary>
public enum Unit_State
{
    None,           // idle on the board
    Move_Up,        // picked up by a finger
    Move_Drag,      // follows the finger
    Move_Down,      // put down
    Move_To_Wait,   // holds still while a neighbour snaps to it
    Release,        // the stage is closing
}

// A puzzle piece: touch, drag, snap to neighbours, place; its group is List_LinkedTiles.
public class Unit_Tile : FSM_Base
{
    // state pattern (callEnter, callUpdate, callExit) and the reserved state
    public Unit_State Prev_State = Unit_State.None;
    public Unit_State Current_State = Unit_State.None;
    public Unit_State Reserved_State = Unit_State.None;
    protected Delegate_FSM callEnter;
    protected Delegate_FSM_Update callUpdate;
    protected Delegate_FSM callExit;

    /// <summary>
    /// Move_Down_Enter and Move_To_Wait_Enter set this while they wait out IsStop; while either
    /// flag is true, LateUpdate leaves a reserved state pending.
    /// </summary>
    public bool IsProcessingEnter = false;
    public bool IsProcessingExit = false;

    public SpriteRenderer MySprite;
    public Manager_Stage Control;
    public TileInfo Info;
    public int Index;
    public float PositionZ = 0.0f;      // z of a piece lying on the board
    public bool IsPlaced = false;
    public bool IsShow = true;
    public bool IsStop = false;
    public float MoveTime = 0.3f;
    public float SideMoveTime = 0.5f;

    public Unit_Tile Tile_Up;
    public Unit_Tile Tile_Down;
    public Unit_Tile Tile_Left;
    public Unit_Tile Tile_Right;
    public bool Link_Up;
    public bool Link_Down;
    public bool Link_Left;
    public bool Link_Right;
    /// <summary>
    /// Empty for a lone piece. Otherwise the moves below act only on this list's members, not on
    /// this piece by itself, and MoveToPlacePosition removes this very list object from
    /// Control.List_LinkedTiles.
    /// </summary>
    public List<Unit_Tile> List_LinkedTiles = new List<Unit_Tile>();

    int m_Order = 0;
    Data_Touch m_Touch = null;
    Vector3 m_TouchOffset;
    Coroutine m_MoveRoutine = null;

    public void Init(Manager_Stage stage, TileInfo info, Sprite spr)
    {
        Control = stage;
        Info = info;
        MySprite.sprite = spr;
        MySprite.transform.localPosition = Vector3.zero;
        IsPlaced = false;
        IsShow = true;
        IsStop = false;
    }

    public int Order
    {
        get { return m_Order; }
        set
        {
            m_Order = value;
            // Placed pieces all draw at sorting order 0 and loose ones at their order plus one, so
            // a loose piece with order 0 or more draws above every placed one.
            MySprite.sortingOrder = IsPlaced ? 0 : m_Order + 1;
        }
    }

    public Vector3 Position_Place
    {
        get
        {
            // Centres the grid on the origin with row 0 at the top: for SliceCount 4, fCenter is
            // 1.5, so with fSliceSize 1 cell (0,0) lies at (-1.5, 1.5) and cell (3,3) at (1.5,
            // -1.5).
            float fCenter = (Control.StageInfo.SliceCount - 1) * 0.5f;
            return new Vector3((Info.LineX - fCenter) * Control.fSliceSize, (fCenter - Info.LineY) * Control.fSliceSize, PositionZ);
        }
    }

    public bool IsSideBlock
    {
        get
        {
            int nLast = Control.StageInfo.SliceCount - 1;
            return Info.LineX == 0 || Info.LineY == 0 || Info.LineX == nLast || Info.LineY == nLast;
        }
    }

    #region FSM
    /// <summary>
    /// Only records the request; LateUpdate makes the switch. Asking for the current state does
    /// nothing, and a later call overwrites an earlier one. Asking for None while in another state
    /// cancels a pending reservation instead of going idle.
    /// </summary>
    public virtual void Set_Next_State(Unit_State state)
    {
        if (state == Current_State)
            return;
        Reserved_State = state;
    }

    void LateUpdate()
    {
        if (callUpdate != null)
            callUpdate();

        if (Reserved_State != Unit_State.None && !IsProcessingEnter && !IsProcessingExit)
            Change_State(Reserved_State);
    }

    protected void Change_State(Unit_State state)
    {
        // The exit routine of the state being left starts first and is not waited for, so it runs
        // alongside the new enter routine.
        if (callExit != null)
            StartCoroutine(callExit());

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
            StartCoroutine(callEnter());

        if (state == Reserved_State)
            Reserved_State = Unit_State.None;
    }

    // back to idle unless another state is reserved
    void Set_Idle()
    {
        if (Reserved_State == Unit_State.None)
            Change_State(Unit_State.None);
    }

    IEnumerator Move_Up_Enter()
    {
        Control.Set_TileOrder_Last(this);
        if (Document.Instance.Option.IsFloatingEffect == true)
        {
            Set_Lift(Control.MoveHeight);
        }
        // After one frame the piece goes on to drag only if it is still held and nothing else was
        // reserved, so a touch that ends at once skips the drag.
        yield return 0;
        if (m_Touch != null && Reserved_State == Unit_State.None)
            Set_Next_State(Unit_State.Move_Drag);
    }

    IEnumerator Move_Drag_Enter()
    {
        if (Document.Instance.Option.IsFloatingEffect == true)
        {
            Manager_Effect.Instance.Create_Effect_DragOn(this);
        }
        yield break;
    }

    IEnumerator Move_Down_Enter()
    {
        // Keeps LateUpdate from switching until the lift is dropped; the loop waits at least one
        // frame, then for as long as IsStop is true.
        IsProcessingEnter = true;
        yield return 0;
        while (IsStop)
        {
            yield return 0;
        }
        Set_Lift(0.0f);
        IsProcessingEnter = false;
        Set_Idle();
    }

    IEnumerator Move_To_Wait_Enter()
    {
        IsProcessingEnter = true;
        yield return 0;
        while (IsStop)
        {
            yield return 0;
        }
        IsProcessingEnter = false;
        if (Reserved_State == Unit_State.None)
            Set_Next_State(Unit_State.Move_Down);
    }

    IEnumerator Release_Enter()
    {
        // Dropping the touch stops Update from moving the piece, and clearing IsStop lets a
        // waiting enter loop finish.
        m_Touch = null;
        IsStop = false;
        yield break;
    }
    #endregion

    // follow the finger of a Data_Touch (null: let go), keeping the offset of the press
    public void Set_Touch_Press(Data_Touch data)
    {
        m_Touch = data;
        if (m_Touch != null)
        {
            // Example: a piece at (1, 2) and a finger at (1.5, 2) give an offset of (-0.5, 0);
            // when the finger reaches (3, 1), Update puts the piece at (2.5, 1).
            m_TouchOffset = transform.position - Get_FingerPosition();
        }
    }

    Vector3 Get_FingerPosition()
    {
        // Starts from the position kept in the Data_Touch and takes the live position of the touch
        // with the same finger id when Input.touches has one; Update drops the z of the result.
        Vector2 vScreen = m_Touch.touch.position;
        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; ++i)
        {
            if (touches[i].fingerId == m_Touch.FingerID)
            {
                vScreen = touches[i].position;
            }
        }
        return Control.Camera_Game.ScreenToWorldPoint(vScreen);
    }

    void Update()
    {
        if (m_Touch == null || IsPlaced == true)
        {
            return;
        }
        Vector3 vPos = Get_FingerPosition() + m_TouchOffset;
        transform.position = new Vector3(vPos.x, vPos.y, transform.position.z);
    }

    // the topmost piece under the world point: this one or current
    public Unit_Tile Check_InputInside(Vector3 vWorldPos, Unit_Tile current)
    {
        // Meant to be called on every piece in turn, passing the last result as current. Placed or
        // hidden pieces never win, and a piece replaces current only with a strictly higher Order,
        // so on a tie the earlier one stays.
        if (IsPlaced == true || IsShow == false)
        {
            return current;
        }
        if (current != null && current.Order >= Order)
        {
            return current;
        }
        Vector3 vLocal = vWorldPos - transform.position;
        if (Mathf.Abs(vLocal.x) <= Control.fSliceHalf && Mathf.Abs(vLocal.y) <= Control.fSliceHalf)
        {
            return this;
        }
        return current;
    }

    // snap (with its group) so that this piece lands on vPos, next to target
    public void MovetoTile(Vector3 vPos, Unit_Tile target)
    {
        Vector3 vDelta = vPos - transform.localPosition;
        vDelta.z = 0.0f;
        if (List_LinkedTiles.Count == 0)
        {
            Move_Delta(vDelta, MoveTime);
            Order = target.Order;
        }
        else
        {
            // Every member gets the same delta, so the group keeps its shape, and all of them take
            // target's Order.
            for (int i = 0; i < List_LinkedTiles.Count; ++i)
            {
                List_LinkedTiles[i].Move_Delta(vDelta, MoveTime);
                List_LinkedTiles[i].Order = target.Order;
            }
        }
    }

    // to the side of the board (with its group)
    public void MoveToSidePosition(Vector3 vPos)
    {
        Vector3 vDelta = vPos - transform.localPosition;
        if (List_LinkedTiles.Count == 0)
        {
            Move_Delta(vDelta, SideMoveTime);
        }
        else
        {
            for (int i = 0; i < List_LinkedTiles.Count; ++i)
            {
                List_LinkedTiles[i].Move_Delta(vDelta, SideMoveTime);
            }
        }
    }

    // into its place for good (with its group: a group lies right if one of it does)
    public void MoveToPlacePosition()
    {
        if (IsPlaced == true)
        {
            return;
        }
        // A copy is needed: the loop gives each tile a new empty list, this one included, so
        // reading List_LinkedTiles during the loop would find that empty list.
        List<Unit_Tile> list_Tiles = new List<Unit_Tile>();
        if (List_LinkedTiles.Count == 0)
        {
            list_Tiles.Add(this);
        }
        else
        {
            list_Tiles.AddRange(List_LinkedTiles);
            Control.List_LinkedTiles.Remove(List_LinkedTiles);
        }

        for (int i = 0; i < list_Tiles.Count; ++i)
        {
            Unit_Tile tile = list_Tiles[i];
            Vector3 vFrom = tile.transform.localPosition;
            tile.List_LinkedTiles = new List<Unit_Tile>();
            tile.Set_Place_State();
            tile.Move_Sprite_From(vFrom, MoveTime);
            tile.StartCoroutine(tile.Process_Placed());
        }
    }

    IEnumerator Process_Placed()
    {
        yield return new WaitForSeconds(MoveTime);
        Manager_Effect.Instance.Create_Effect_Placed(this);
        Manager_Sound.Instance.Play_Effect(3);
    }

    // placed: at its place, out of the loose pieces, under them
    public void Set_Place_State()
    {
        // IsPlaced must be set before Order is reassigned below, so that the setter gives sorting
        // order 0.
        IsPlaced = true;
        m_Touch = null;
        Reserved_State = Unit_State.None;
        Change_State(Unit_State.None);
        Set_Lift(0.0f);
        transform.localPosition = Position_Place;
        Control.List_LeftTiles.Remove(this);
        Control.List_ShowTiles.Remove(this);
        Control.List_OrderTiles.Remove(this);
        Order = m_Order;
    }

    void Move_Delta(Vector3 vDelta, float fTime)
    {
        Vector3 vFrom = transform.localPosition;
        transform.localPosition = vFrom + vDelta;
        Move_Sprite_From(vFrom, fTime);
    }

    // the piece is already where it goes; its sprite slides there from vFrom
    void Move_Sprite_From(Vector3 vFrom, float fTime)
    {
        Vector3 vSprite = MySprite.transform.localPosition;
        // The sprite's current offset is added, so a slide that is cut short goes on from where
        // the sprite is seen. Example: a move from (0, 0) to (2, 0) with no offset gives (-2, 0),
        // which puts the sprite back at its old spot before it glides in.
        Vector3 vOffset = vFrom + new Vector3(vSprite.x, vSprite.y, 0) - transform.localPosition;
        if (m_MoveRoutine != null)
        {
            StopCoroutine(m_MoveRoutine);
        }
        m_MoveRoutine = StartCoroutine(Process_Move_Sprite(new Vector2(vOffset.x, vOffset.y), fTime));
    }

    IEnumerator Process_Move_Sprite(Vector2 vOffset, float fTime)
    {
        float fLeft = fTime;
        while (fLeft > 0.0f)
        {
            // The offset shrinks linearly with the time left, so the first frame shows it whole.
            // With fTime 0 or less the loop is skipped and the offset becomes zero at once.
            Set_SpriteOffset(vOffset * (fLeft / fTime));
            yield return 0;
            fLeft -= Time.deltaTime;
        }
        Set_SpriteOffset(Vector2.zero);
        m_MoveRoutine = null;
    }

    void Set_SpriteOffset(Vector2 vOffset)
    {
        MySprite.transform.localPosition = new Vector3(vOffset.x, vOffset.y, MySprite.transform.localPosition.z);
    }

    void Set_Lift(float fHeight)
    {
        Vector3 vPos = MySprite.transform.localPosition;
        // Lift sets only the sprite's local z to -fHeight, leaving x and y to the slide; a height
        // of 0 puts the sprite level again.
        MySprite.transform.localPosition = new Vector3(vPos.x, vPos.y, -fHeight);
    }

    public void Release()
    {
        StopAllCoroutines();
        m_Touch = null;
        m_MoveRoutine = null;
        Tile_Up = null;
        Tile_Down = null;
        Tile_Left = null;
        Tile_Right = null;
        List_LinkedTiles = new List<Unit_Tile>();
        MySprite.sprite = null;
    }
}
