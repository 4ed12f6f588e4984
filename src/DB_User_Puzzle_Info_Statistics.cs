/*
 * Mirrors one user's per-puzzle statistics held under a category in the database, with a child
 * object for each slice count. Init builds the database path from the parent category's index and
 * the puzzle index and subscribes to value changes. Each change copies the snapshot's JSON onto
 * the serialized fields (S, O, Slices) and raises Data_ValueChanged when the open flag flips.
 * Slices are found or created on demand by Get_Slice, and each DB_GamePlayStatistics subscribes to
 * its own path and parses updates the same way. Release detaches the handlers that Init attached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Firebase.Database;


/// <summary>
/// 서버에 단일 퍼즐로 접근하지말고 서버에서
/// 데이터를 받아올때 user에 몰빵한다.
/// </summary>
[System.Serializable]
public class DB_User_Puzzle_Info_Statistics
{

	[NonSerialized]
	public DB_User_Category_Statistics Parents ;


	[NonSerialized]
	public int Index = -1 ; // 퍼즐 id

	[NonSerialized]
	public DatabaseReference DBRef ;

	
	[NonSerialized]
	public float ProgressDownload = 0 ; // 다운로드중에 쓰는 프로그레스

	[NonSerialized]
	public bool IsFirstClear  ;

	[NonSerialized]
	public Texture2D Texture_Thumb ;
	
	[NonSerialized]
	public Texture2D Texture_Puzzle ;
	
	public List<DB_GamePlayStatistics> Slices = new List<DB_GamePlayStatistics>() ;
	
		
	[NonSerialized]
	public bool CanUse ;
		
	[NonSerialized]
	public int MaxSlice ;

	public int S ; // 성공횟수.

	public bool O ; // 열림 여부

	public bool IsNew{
		get{

            // Index % 10000 is the puzzle's number within its category, and the puzzle counts as
            // new when that number is at or above the category's entry in List_Update_Puzzle. For
            // example, Index 30025 with an entry of 20 gives 25 >= 20, so true.
            if(this.Index % 10000 >= Manager_MainMenu.Instance.List_Update_Puzzle[this.Parents.Index])
                return true ;
			else
                return false ;
		}
	}

	public event EventHandler<EventArgs> Data_ValueChanged ;
	protected virtual void OnValueChange_Open(EventArgs e)
    {
        if (Data_ValueChanged != null)
        {
            Data_ValueChanged (this, e);
        }
    }
    public bool IsInclude
    {
        get
        {
            // True when the category is below 99 and the number within the category is below 4,
            // e.g. Index 10003 in category 5 is included and 10004 is not.
            if (this.Category < 99 && this.Index % 10000 < 4)
                return true;
            else
                return false;
        }
    }

    public bool IsPrevThumb
    {
        get
        {
            return Document.Instance.IsPrevThumbImage(this.Index);
        }
    }

    public bool IsHaveThumb
    {
        get
        {
            if (this.IsPrevThumb)
                return true;

            // The thumbnail file name joins the 256 prefix with the six-digit Name, e.g. Index
            // 1234 gives 256_001234.jpg.
            return Manager_File.Exist("256_" + this.Name + ".jpg");
        }
    }

    public bool IsHaveImage
    {
        get
        {
			return Manager_File.Exist(Global.MaxTextureSize + "_" + this.Name + ".jpg");
        }
    }

    public int Category
    {
        get
        {
            return this.Parents.Index;
        }
    }

    public string Name
    {
        get
        {
            // Pads to at least six digits: 42 becomes 000042.
            return string.Format("{0:000000}", this.Index);
        }
    }
    public void Init(DB_User_Category_Statistics parents, int nIndex)
    {
        this.Index = nIndex;
        this.Parents = parents;

		// With category 3 and Index 1234, the path is the category key, then /03/001234/, then the
		// info key, under the grandparent's DBRef.
		DBRef = this.Parents.Parents.DBRef.Child( string.Format(DBKEY.Category + "/{0:00}/{1:000000}/{2}/" ,Parents.Index ,Index, DBKEY.Info)); // 퍼즐 정보.(완료수 등등)
		DBRef.ValueChanged += DBRefChanged ;
    }


    public void Release()
    {
		DBRef.ValueChanged -= DBRefChanged ;
    }
   
    void DBRefChanged(object sender, ValueChangedEventArgs e)
    {
        // The old open flag is saved before the overwrite so that a change can be detected
        // afterwards.
        bool wasOpen = O;

        JsonUtility.FromJsonOverwrite(e.Snapshot.GetRawJsonValue(), this);

		// If the snapshot has a BestMaxSliceTime child, it is deleted on the server by writing
		// null.
		if(e.Snapshot.Child(DBKEY.BestMaxSliceTime).Exists)
			DBRef.Child(DBKEY.BestMaxSliceTime).SetValueAsync(null);


        if (wasOpen != this.O)
        {
            OnValueChange_Open(null);
        }
    }

    public DB_GamePlayStatistics Find_Slice(int nSlice)
    {
        for (int i = 0; i < this.Slices.Count; i++)
        {
            if (this.Slices[i].Index == nSlice)
                return this.Slices[i];
        }
        return null;
    }

    
    /// <summary>
    /// Unlike Find_Slice, which returns null on a miss, this creates the slice, subscribes it
    /// through Init and appends it. Repeated calls with the same number therefore return the same
    /// object.
    /// </summary>
    public DB_GamePlayStatistics Get_Slice(int nSlice)
    {
        for (int i = 0; i < this.Slices.Count; i++)
        {
            if (this.Slices[i].Index == nSlice)
                return this.Slices[i];
        }

        DB_GamePlayStatistics DBdata = new DB_GamePlayStatistics();
        DBdata.Init(this, nSlice);

        this.Slices.Add(DBdata);

        return DBdata;
    }
}

[Serializable]
public class DB_GamePlayStatistics
{
    // 부모정보
	[NonSerialized]
	public DB_User_Puzzle_Info_Statistics Parents;

	[NonSerialized]
    public int Index = -1;

	[NonSerialized]
	public DatabaseReference DBRef;

    [NonSerialized]
    public int P;

    [NonSerialized]
    public int C;


    /// <summary>
    /// R is the only serialized field. P and C are NonSerialized, so JsonUtility neither reads them
    /// from snapshots nor writes them back.
    /// </summary>
    public double R ;

	public DB_GamePlayStatistics ()
	{
	}


    public void Init(DB_User_Puzzle_Info_Statistics parents ,int nIndex){
        this.Parents = parents;
        this.Index = nIndex;
		
		// E.g. category 3, puzzle 1234 and slice 5 give the category key, /03/001234/, the slice
		// key, then /05, under the user's DBRef.
		string str = string.Format(DBKEY.Category + "/{0:00}/{1:000000}/{2}/{3:00}", Parents.Parents.Index, Parents.Index, DBKEY.Slice, Index);

		this.DBRef = Parents.Parents.Parents.DBRef.Child(str);
		this.DBRef.ValueChanged += DBRefChanged ;
	}

    public void Release(){
		this.DBRef.ValueChanged -= DBRefChanged ;
	}


	public void ParseSnapshot(DataSnapshot snapRoot){
		JsonUtility.FromJsonOverwrite(snapRoot.GetRawJsonValue() , this);

		// When a BestTimeUpdate child is present, the node is replaced by this object's JSON,
		// which holds only R, so that child is removed. The write fires ValueChanged again, but
		// the new snapshot lacks the child, so the write does not repeat.
		if(snapRoot.Child(DBKEY.BestTimeUpdate).Exists)
			DBRef.SetRawJsonValueAsync(JsonUtility.ToJson(this));
	}
		
    void DBRefChanged(object sender, ValueChangedEventArgs e)
    {
		ParseSnapshot(e.Snapshot);
    }
}
