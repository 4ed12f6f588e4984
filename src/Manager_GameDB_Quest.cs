/*
 * Compares the user's stored quest version with the server's quest version. On a mismatch a
 * coroutine downloads the quest file, writes it locally as questdata.dat and then calls
 * Load_QuestData; otherwise Load_QuestData is called directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Firebase.Database;



// 임무를 담당하는 클래스.
public class Manager_GameDB_Quest : MonoBehaviour {

	public bool IsLoad;
    public void Check_QuestData()
    {
        // 현재 다운받으려는 값이 다른가?
        if (Document.Instance.UserInfo.Quest_Version != DB_ServerInfo.Instance.QuestVersion)
        {
            StartCoroutine(Download_QuestData());
        }
        else
        {
            Load_QuestData();
        }
    }
	IEnumerator Download_QuestData()
    {
		WWW www = new WWW("https://cdn.example/new_131/questdata.dat");
        yield return www;

        // On failure only an error is logged and no file is written, but Load_QuestData still runs
        // afterwards.
        if (www.isDone == true && string.IsNullOrEmpty(www.error))
        {
            Manager_File.Write_AllBytes("questdata.dat", www.bytes);
        }
		else
        {
            Debug.LogError("Error Load Quest");
        }
        www.Dispose();
		
        Load_QuestData();
    }

	void Load_QuestData()
	{
		return ;
    }
}

// 퀘스트 데이터 컨테이너.
[System.Serializable]
public class Data_Quest_Container
{
	public List<Data_Quest> List_Quests = new List<Data_Quest>()  ;
}
