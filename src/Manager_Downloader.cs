using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A cached texture and the objects using it. The texture is released only when this list becomes
/// empty.
/// </summary>
public class Data_DownloadImage
{
    public Texture2D Texture = null;
    public List<object> Link_RefObject = new List<object>();
}

public class Manager_Downloader : MonoBehaviour
{
    // 외부 접근
    /// <summary>
    /// Manager_Downloader 접근 포인터
    /// </summary>
    public static Manager_Downloader Instance { get { return m_this; } }

    // 인스펙터
    /// <summary>
    /// Nat 버튼 사용 여부
    /// </summary>
    public bool useNat = false;
    /// <summary>
    /// 버전 체크 유무
    /// </summary>
    public bool VersionCheck = false;

    // 내부 변수
    private static Manager_Downloader m_this = null;
    /// <summary>
    /// Www 버전
    /// <para>차후 사용될수 있으니 보관중</para>
    /// </summary>
    public int WWWVersion = -1;

    // 다운로드 이미지 정보를 가지고 있음
    private Dictionary<int, Data_DownloadImage> Dic_Load_Thumb = new Dictionary<int, Data_DownloadImage>();
    private List<int> List_Loading_Thumb = new List<int>();
    // 로딩이 완료된 thumb list
    private List<int> List_Have_Thumb { get { return Document.Instance.List_Have_Thumb; } }

    // 다운로드 이미지 정보를 가지고 있음
    private Dictionary<int, Texture2D> Dic_Load_Image = new Dictionary<int, Texture2D>();
    // 로딩이 완료된 image list
    private List<int> List_Have_Image { get { return Document.Instance.List_Have_Image; } }

    /// <summary>
    /// 다운로드 중인 썸네일 인덱스를 가지고 있음, 중복 다운로드 방지
    /// </summary>
    private List<int> List_Downloading_Thumb { get { return Document.Instance.List_Downloading_Thumb; } }
    /// <summary>
    /// 다운로드 중인 원본 이미지 인덱스를 가지고 있음, 중복 다운로드 방지
    /// </summary>
    private List<int> List_Downloading_Image { get { return Document.Instance.List_Downloading_Image; } }

    // 통신 가능 상태 여부
    public State_Network State = State_Network.None;

    /// <summary>
    /// Always takes over Instance. There is no duplicate check, so the last Awake wins.
    /// </summary>
    void Awake()
    {
        m_this = this;

        State = State_Network.None;
    }

    void Start()
    {
        VersionCheck = false;

        StartCoroutine(Check_Data_Version());
    }

    /// <summary>
    /// Runs once at startup. VersionCheck becomes true only after State is set to Enable or
    /// Disable, so wait on it before reading State.
    /// </summary>
    IEnumerator Check_Data_Version()
    {
        // fire base 초기화때 까지 기다림
        yield return new WaitForSeconds(0.5f);

        State = State_Network.Checking;

        string versionUrl = "https://puzzle-project.example/c.txt";
        WWW www = new WWW(versionUrl);

        // 3초가 넘어가도 응답이 없다면 인터넷 문제
        float timeOut = 3f;
        bool failed = false;

        // The timeout is summed from scaled frame time, so it lasts about 3 seconds at normal time
        // scale.
        while (!www.isDone)
        {
            if (timeOut < 0)
            {
                failed = true;
                break;
            }

            timeOut -= Time.deltaTime;

            yield return 0;
        }

        if (!failed)
        {
            // A finished request still counts as failed if it reported an error or returned zero
            // bytes.
            if (!(www.isDone && string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 0))
            {
                failed = true;
            }
        }

        if (!failed)
        {
            State = State_Network.Enable;
        }
        else
        {
            State = State_Network.Disable;
        }

        www.Dispose();

        VersionCheck = true;
    }

    // 전체 썸내일 이미지 소거
    public void Release_All_Texture_Thumb()
    {
        DB_User_Puzzle_Info_Statistics data;

        foreach (KeyValuePair<int, Data_DownloadImage> items in Dic_Load_Thumb)
        {
            // First() throws if the user statistics have no puzzle with this key.
            data = Manager_GameDB.Instance.User.Game_Statistics.Puzzles.Where(o => o.Index == items.Key).First();

            // Thumbs from Resources must be unloaded rather than destroyed. Thumbs loaded from
            // file are runtime textures and are destroyed.
            if (data.IsPrevThumb)
                Resources.UnloadAsset(data.Texture_Thumb);
            else
                DestroyImmediate(items.Value.Texture);

            data.Texture_Thumb = null;

            items.Value.Link_RefObject.Clear();
        }

        Resources.UnloadUnusedAssets();

        // Cleared after the loop, because changing a dictionary during foreach throws.
        Dic_Load_Thumb.Clear();
    }

    /// <summary>
    /// 사용했던 텍스쳐는 반환
    /// </summary>
    /// <param name="data"></param>
    public void Release_Texture_Thumb(object refObject, DB_User_Puzzle_Info_Statistics data)
    {
        if (data == null)
            return;

        // Reference counted. Removing a refObject that is not listed changes nothing. The texture
        // is freed only when the last holder releases it.
        if (Dic_Load_Thumb.ContainsKey(data.Index) == true)
        {
            Dic_Load_Thumb[data.Index].Link_RefObject.Remove(refObject);
            if (Dic_Load_Thumb[data.Index].Link_RefObject.Count == 0)
            {
                if (data.IsPrevThumb)
                    Resources.UnloadAsset(data.Texture_Thumb);
                else
                    DestroyImmediate(Dic_Load_Thumb[data.Index].Texture);

                data.Texture_Thumb = null;
                Dic_Load_Thumb.Remove(data.Index);
                data.Texture_Thumb = null;
            }
        }
    }

    /// <summary>
    /// Unit_Category_Bundle 용으로만 사용됨
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public IEnumerator Load_Texture_Thumb(object refObj, DB_User_Puzzle_Info_Statistics data)
    {
        // A texture that is already set but not cached was not loaded here. It is left alone and
        // no reference is added.
        if (data.Texture_Thumb != null && Dic_Load_Thumb.ContainsKey(data.Index) == false)
            yield break;

        // 이미지 로딩 중이라면
        if (List_Loading_Thumb.IndexOf(data.Index) != -1)
        {
            // 로딩이 완료될 때 까지 돌다보면 로딩이 완료됨
            while (Dic_Load_Thumb.ContainsKey(data.Index) == false)
                yield return 0;
        }

        if (Dic_Load_Thumb.ContainsKey(data.Index) == true)
        {
            Dic_Load_Thumb[data.Index].Link_RefObject.Add(refObj);
            data.Texture_Thumb = Dic_Load_Thumb[data.Index].Texture;
        }
        else
        {
            // Marks this index as loading so concurrent callers wait instead of loading it twice.
            // The mark is cleared once the entry is cached.
            List_Loading_Thumb.Add(data.Index);

            // Category 99 always reads the saved file. Otherwise IsPrevThumb selects the bundled
            // Resources copy. Index 42 gives "256/256_000042" or "256_000042.jpg".
            if (data.Category != 99)
            {
                // 준비샷까지는 준비된 resources 위치에 있는 원본 이미지를 참조한다
                if (data.IsPrevThumb)
                    data.Texture_Thumb = Manager_File.Load_ResourceTexture(string.Format("256/256_{0:000000}", data.Index));
                else
                    data.Texture_Thumb = Manager_File.Load_Texture_Readable(string.Format("256_{0:000000}.jpg", data.Index));
            }
            else
                data.Texture_Thumb = Manager_File.Load_Texture_Readable(string.Format("256_{0:000000}.jpg", data.Index));

            Data_DownloadImage newData = new Data_DownloadImage();
            newData.Link_RefObject.Add(refObj);
            newData.Texture = data.Texture_Thumb;

            Dic_Load_Thumb.Add(data.Index, newData);

            List_Loading_Thumb.Remove(data.Index);
        }
    }

    // touch_piece 에서 이미지 가져옴
    public void Load_Texture_Image(DB_User_Puzzle_Info_Statistics data)
    {
        // 해당 프리팹에 이미 텍스쳐가 있는지
        if (data.Texture_Puzzle != null)
            return;

        // 로딩한 텍스쳐가 있는지 확인, 있으면 복사
        if (Dic_Load_Image.ContainsKey(data.Index))
            data.Texture_Puzzle = Dic_Load_Image[data.Index];
        else
        {
            // The cache key is Index, but the file name is built from Name.
            data.Texture_Puzzle = Manager_File.Load_Texture_Readable(string.Format("{0}_{1}.jpg", Global.MaxTextureSize, data.Name));
            Dic_Load_Image.Add(data.Index, data.Texture_Puzzle);
        }
    }

    // touch_piece 에서 이미지 거둠
    public void Release_Texture_Image(DB_User_Puzzle_Info_Statistics data)
    {
        // 값이 있는지 확인
        if (Dic_Load_Image.ContainsKey(data.Index) == true)
        {
            // 값만 날려 버림
            DestroyImmediate(Dic_Load_Image[data.Index]);
            // 값 삭제
            Dic_Load_Image.Remove(data.Index);

            data.Texture_Puzzle = null;
        }
    }

    /// <summary>
    /// 원본 이미지 다운
    /// </summary>
    public void Download_Image(DB_User_Puzzle_Info_Statistics data)
    {
        StartCoroutine(Process_DownloadImage(data));
    }

    /// <summary>
    /// 파일을 다운로드한다
    /// </summary>
    /// <returns></returns>
    IEnumerator Process_DownloadImage(DB_User_Puzzle_Info_Statistics data)
    {
        int nIndex = data.Index;
        // 현재 다운로드 중인지 확인
        if (List_Downloading_Image.IndexOf(nIndex) == -1)
        {
            // MaxSize가 포함되어야 한다.
            List_Downloading_Image.Add(nIndex);

            // Index 42 gives "<MaxTextureSize>_000042.jpg", fetched from the folder named after
            // MaxTextureSize.
            string fileName = string.Format("{0}_{1:000000}.jpg", Global.MaxTextureSize, nIndex);
            string url = string.Format("{0}{1}/{2}", "https://images.example/new_131/", Global.MaxTextureSize, fileName);

            WWW www = new WWW(url);

            // There is no timeout here. ProgressDownload is updated with the 0 to 1 progress every
            // frame.
            while (www.isDone == false)
            {
                data.ProgressDownload = www.progress;

                yield return 0;
            }

            // On error nothing is written and CanUse is unchanged. The index is still removed
            // below, so a later call can retry.
            if (string.IsNullOrEmpty(www.error))
            {
                // 다운로드 완료
                Manager_File.Write_AllBytes(fileName, www.bytes);
                // 완료 리스트 추가
                List_Have_Image.Add(nIndex);
                data.CanUse = true;
            }
            // 다운로드 리스트 삭제
            List_Downloading_Image.Remove(nIndex);

            www.Dispose();
        }
    }
}

/// <summary>
/// None until the check starts, Checking while it runs, then Enable or Disable.
/// </summary>
public enum State_Network
{
    None,
    Checking,
    Enable,
    Disable,
}
