/*
 * Fetches a list of puzzle counts per category and downloads any missing thumbnail files named
 * 256_ plus a six-digit key, with progress shown on a slider. Check_Data resets State and
 * IsComplete and runs Init_Process. Init_Process waits for Document to initialize and requests the
 * list with a five-second timeout. On success it deletes some cached files once, queues each
 * missing thumbnail and drains the queue. Process_DownloadPath and Process_DownloadFile share
 * usingQueue, which caps concurrent downloads at six. IsComplete turns true when nothing is
 * missing or when every started download has returned, and it stays false if the list request
 * fails.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Manager_New_Downloader : MonoBehaviour
{
    /// <summary>
    /// Check_ThumbFiles sets this to Enable after the list parses, and to Disable on timeout or
    /// error.
    /// </summary>
    public State_Network State = State_Network.None;

    /// <summary>
    /// This is replaced by the parsed list and left as it was when the request fails.
    /// </summary>
    public Data_Thumb Data;

    public Slider Progress_Download;
    public Text Text_Progress;

    private int MaxCount;
    private int ProgressCount;

    /// <summary>
    /// The fraction of queued files whose download has started, or 0 when nothing is queued; for
    /// example, 3 of 12 gives 0.25, which shows as 25 on the slider.
    /// </summary>
    public float ProgressValue
    {
        get
        {
            if(MaxCount > 0)
            {
                return (float)ProgressCount / (float)MaxCount;
            }

            return 0f;
        }
    }

    public List<string> List_DownloadQueue = new List<string>();
    public bool IsComplete;

    public static Manager_New_Downloader Instance
    {
        get
        {
            return m_this;
        }
    }

    private static Manager_New_Downloader m_this = null;

    void Awake()
    {
        // Each new instance overwrites m_this, so the last one awakened wins.
        m_this = this;
    }

    public void Check_Data()
    {
        State = State_Network.None;
        IsComplete = false;
        StartCoroutine(Init_Process());
    }

    private bool bThumbCheck;

    /// <summary>
    /// Counts downloads in flight: each Process_DownloadFile raises it before its first yield and
    /// lowers it when it ends.
    /// </summary>
    public int usingQueue = 0;

    private void Fix_Puzzle_Category_8()
    {
        // These keys use the same n*10000+m scheme as the download loop, so 80000 to 80015 are
        // category 8, puzzles 0 to 15; both the 256_ and 1024_ files are removed.
        for (int n = 0; n < 16; n++ )
        {
            int key = 80000 + n;
            Manager_File.Delete(string.Format("256_{0:000000}.jpg", key));
            Manager_File.Delete(string.Format("1024_{0:000000}.jpg", key));
        }
    }

    private void Fix_Puzzle_Category_10()
    {
        Manager_File.Delete(string.Format("256_{0:000000}.jpg", 100005));
        Manager_File.Delete(string.Format("1024_{0:000000}.jpg", 100005));
    }

    private IEnumerator Init_Process()
    {
        yield return Check_ThumbFiles();

        if (State == State_Network.Enable)
        {
            // A BugFix of -1 allows both deletions and 0 allows only the second; writing 1 and
            // saving makes later runs skip both. The deletions come before the queue is built, so
            // removed 256_ files that are not previous thumbnails are downloaded again.
            if(Document.Instance.UserInfo.BugFix == -1 && Manager_File.Exist(string.Format("256_{0:000000}.jpg", 80000)))
            {
                Fix_Puzzle_Category_8();
            }

            if (Document.Instance.UserInfo.BugFix <= 0 && Manager_File.Exist(string.Format("256_{0:000000}.jpg", 100005)))
            {
                Fix_Puzzle_Category_10();
            }
            Document.Instance.UserInfo.BugFix = 1;
            Document.Instance.Save_UserData();


            for (int n = 0; n < Data.List_Category_Puzzles.Count; n++)
            {
                for (int m = 0; m < Data.List_Category_Puzzles[n]; m++)
                {
                    if (Document.Instance.IsPrevThumbImage(n, m)) continue;

                    // For example, category 3, puzzle 7 gives 30007 and the file name
                    // 256_030007.jpg.
                    string file = string.Format("256_{0:000000}.jpg", n * 10000 + m);

                    if (!Manager_File.Exist(file))
                    {
                        List_DownloadQueue.Add(file);
                    }
                }
                
            }
            
            ProgressCount = 0;
            MaxCount = List_DownloadQueue.Count;

            if(MaxCount > 0)
            {
                Progress_Download.gameObject.SetActive(true);
                // This replaces the serialized Text_Progress with the child named Text_Progress
                // under the slider.
                Text_Progress = Progress_Download.transform.Find("Text_Progress").GetComponent<Text>();

                // Setting Progress_Download.value in Process_DownloadPath fires this listener,
                // which writes the percent text.
                Progress_Download.onValueChanged.AddListener(Progress_Download_OnValueChange);
            }    
           
            if(MaxCount > 0)
            StartCoroutine(Process_DownloadPath("256/"));

            if (MaxCount <= 0)
            {
                IsComplete = true;
            }
        }
    }

    private void Progress_Download_OnValueChange(float fValue)
    {
        // The value already runs from 0 to 100, and the cast truncates it, so 99.9 shows as 99%.
        Text_Progress.text = string.Format("{0}%", (int)fValue);
    }

    IEnumerator Check_ThumbFiles()
    {
        yield return new WaitUntil(delegate ()
        {
            return Document.Instance.IsInit;
        });

        yield return new WaitForSeconds(0.5f);

        string versionUrl = "https://puzzle-content.example/listjson_v130.txt";
        WWW www = new WWW(versionUrl);
        float timeOut = 5f;
        bool failed = false;

        // The loop counts down by scaled Time.deltaTime and yields one frame per check, so the
        // five-second limit stretches or shrinks with Time.timeScale.
        while (!www.isDone)
        {
            if (timeOut < 0f)
            {
                failed = true;
                break;
            }

            timeOut -= Time.deltaTime;

            yield return 0;
        }

        if (!failed)
        {
            // An empty body counts as a failure even when there is no error string.
            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.bytesDownloaded == 0)
            {
                State = State_Network.Disable;
            }
            else
            {
                Data = JsonUtility.FromJson<Data_Thumb>(www.text);
                State = State_Network.Enable;
                bThumbCheck = true;
            }
        }
        else
        {
            State = State_Network.Disable;
        }

        www.Dispose();
    }

    IEnumerator Process_DownloadPath(string path)
    {
        while (List_DownloadQueue.Count > 0)
        {
            // At most one download starts per frame. StartCoroutine runs Process_DownloadFile up
            // to its first yield at once, so usingQueue is already raised when the next frame
            // checks the limit.
            if(usingQueue < 6)
            {
                // Progress counts files started, not finished, so the slider reaches 100 when the
                // last download begins.
                ++ProgressCount;

                if(Progress_Download != null)
                {
                    Progress_Download.value = ProgressValue * 100f;
                }

                StartCoroutine(Process_DownloadFile(path, List_DownloadQueue[0]));
                List_DownloadQueue.RemoveAt(0);
            }    
           
            yield return 0;
        }

        // This waits for the in-flight downloads, so IsComplete means every request has returned,
        // whether it succeeded or not.
        yield return new WaitUntil(() => usingQueue == 0);
        IsComplete = true;
    }

    IEnumerator Process_DownloadFile(string path, string fileName)
    {
        ++usingQueue; 
        string url = "https://thumbs.puzzle-content.example/new_131/" + path + fileName;
        WWW www = new WWW(url);

        yield return www;
        // A failed download is not written or requeued here; the file still does not exist, so the
        // next Check_Data queues it again.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            // The file is saved under the bare file name without the path prefix, which matches
            // the Manager_File.Exist check used to build the queue.
            Manager_File.Write_AllBytes(fileName, www.bytes);
        }

        www.Dispose();
        --usingQueue;
    }
}

public class Data_Thumb
{
    /// <summary>
    /// Each index is a category and each value is that category's puzzle count; JsonUtility fills
    /// this from the JSON field of the same name.
    /// </summary>
    public List<int> List_Category_Puzzles = new List<int>();
}
