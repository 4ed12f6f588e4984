/*
 * Binds a mailbox object to two child paths under its owning user's database node, New and Read,
 * and logs to the console when the New branch changes or loses a child. Init must run before
 * Release, since Release detaches the handlers from the reference that Init creates.
 */
using System;
using UnityEngine;

using Firebase.Database;


[System.Serializable]
public class DB_MailBox
{
    [NonSerialized]
    public DatabaseReference DBRef_New;
    public DatabaseReference DBRef_Read;


    // 부모
    [NonSerialized]
    public DB_User Parents;

    public event EventHandler<DB_Valuechange_EventArgs> ValueChanged;
    
    protected virtual void OnValueChange_HaveCoin(DB_Valuechange_EventArgs e)
    {

        if (ValueChanged != null)
        {
            ValueChanged(this, e);
        }
    }

    public void Init(DB_User parents)
    {
        this.Parents = parents;

        // Both paths are relative to the parent's DBRef, so that reference must already exist when
        // Init is called.
        this.DBRef_New = this.Parents.DBRef.Child("User_MailBox/New");
        this.DBRef_New.ValueChanged += DBRefChanged;


		DBRef_New.ChildRemoved += DBRef_New_ChildRemoved;

        // Only a reference is kept for Read; no listener is attached to it, so Release has nothing
        // to detach there.
        this.DBRef_Read = this.Parents.DBRef.Child("User_MailBox/Read");
    }

	void DBRef_New_ChildRemoved(object sender, ChildChangedEventArgs e)
	{
		Debug.Log("Removed");
	}

    void DBRefChanged(object sender, ValueChangedEventArgs e)
    {
		Debug.Log("Changed");
    }

    public void Release()
    {
        this.DBRef_New.ValueChanged -= DBRefChanged;
        this.DBRef_New.ChildRemoved -= DBRef_New_ChildRemoved;
    }


}


[Serializable]
public class DB_MailItem{
    /// <summary>
    /// Stays -1 until data is written onto the object.
    /// </summary>
    public int MailType = -1;
    public int 		Cost;
}
