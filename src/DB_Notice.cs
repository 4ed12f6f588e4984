/*
 * Fetches a notice message and its version number once from the database, under a notice key
 * followed by the current language code. If no entry exists for that language, it points DBRef at
 * the English entry and issues a second fetch through Get_Notice. Both reads finish in task
 * continuations, so StrNotice and NoticeVersion are filled in some time after Init returns.
 */
using System;
using UnityEngine;

using Firebase.Database;


[Serializable]
public class DB_Notice
{
	public Manager_GameDB Parents  ;
	public DatabaseReference DBRef ;

    public string StrNotice  ;

	public int NoticeVersion = 0;
	
    public DB_Notice()
    {   }

	public void Init(Manager_GameDB parents)
	{
		Parents = parents ;


		
		// Example: with language code "ko" the path is the notice key followed by "/ko".
		DBRef =   Parents.RootRef.Child(DBKEY.Notice + "/" + Document.Instance.Option.LaugnageCode);
		
        DBRef.GetValueAsync().ContinueWith(taskResult => {
            if (taskResult.IsCompleted && !taskResult.IsFaulted)
            {
                if (taskResult.Result.Exists)
                {
                    DataSnapshot snap = taskResult.Result;
                    StrNotice = snap.Child(DBKEY.Message).Value.ToString();
                    NoticeVersion = GameDB.DBUtil.GetIntValue(snap, DBKEY.Version);
                }
                else
                {   // 해당언어가 없으면 영어로 받아라.
					// Reassigning DBRef is what redirects the retry, because Get_Notice reads from
					// DBRef rather than taking a path argument.
					DBRef = Parents.RootRef.Child(DBKEY.Notice + "/en");
                    Get_Notice();
                   
                }
            }
            else
            {
                Debug.LogError("error : " + taskResult.Exception.Message );
            }
        });
    }
	
	void Get_Notice()
    {

        DBRef.GetValueAsync().ContinueWith(taskResult => {
            if (taskResult.IsCompleted && !taskResult.IsFaulted)
            {
                if (taskResult.Result.Exists)
                {
                    DataSnapshot snap = taskResult.Result;
                    StrNotice = snap.Child(DBKEY.Message).Value.ToString();
                    NoticeVersion = GameDB.DBUtil.GetIntValue(snap, DBKEY.Version);
                }
                else
                {

                }
            }
            else
            {
                Debug.LogError("error : " + taskResult.Exception.Message );
            }
        });
    }
}
