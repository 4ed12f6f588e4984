/*
 * Builds the jigsaw piece images for a stage from a mask sheet and the stage's source texture, and
 * stores the results and their sizes in Manager_Stage. Init starts the Progress_Start coroutine,
 * which picks the mask sheet matching the stage's slice count and records the derived sizes. On a
 * new game it first stamps random horizontal and vertical bands into a full-size mask. It then
 * scanline flood-fills each tile outward from its centre into one pack texture, and writes that
 * pack and the tile rects to disk. A loaded game reads those two files back instead. IsInit turns
 * true only when the coroutine reaches its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 물리 조각이 생성될 타일, 마스크 텍스쳐 정보 생성
/// </summary>
public class Manager_GameTexture : MonoBehaviour
{
  public Texture2D Texture_Piece;          // 조각 마스크 텍스쳐
  private Data_Mask_TextureInfo TextureInfo;  // 마스크 텍스쳐 정보

  static Manager_GameTexture m_this = null;
  /// <summary>
  /// Set in Awake, so it stays null until this component has awoken.
  /// </summary>
  public static Manager_GameTexture Instance
  {
    get { return m_this; }
  }

  /// <summary>
  /// Read through Manager_Stage on every access, so it follows whichever stage that manager
  /// currently holds.
  /// </summary>
  public Data_StageInfo StageInfo           // 현재 스테이지 정보
  {
    get { return Manager_Stage.Instance.StageInfo; }
  }

  //++ 슬라이드(조각) 개수에 따라 마스크 텍스쳐 정보를 찾음
  private Data_Mask_TextureInfo Find_TextureInfo(int nSliceCount)
  {
    for (int i = 0; i < Manager_Stage.Instance.List_DataMaskTextures.Count; i++)
    {
      if (Manager_Stage.Instance.List_DataMaskTextures[i].SliceCount == nSliceCount)
      {
        return Manager_Stage.Instance.List_DataMaskTextures[i];
      }
    }
    return null;
  }

  private void Awake()
  {
    m_this = this;
  }

  /// <summary>
  /// These size properties keep no state of their own; they forward to Manager_Stage so other code
  /// reading that manager sees the same values.
  /// </summary>
  public int Texture_Size
  {
    get { return Manager_Stage.Instance.Texture_Size; }
    set { Manager_Stage.Instance.Texture_Size = value; }
  }

  public int Sliced_Size
  {
    get { return Manager_Stage.Instance.Sliced_Size; }
    set { Manager_Stage.Instance.Sliced_Size = value; }
  }

  public int Sliced_Double
  {
    get { return Manager_Stage.Instance.SliceDouble; }
    set { Manager_Stage.Instance.SliceDouble = value; }
  }

  /// <summary>
  /// 초기화
  /// </summary>
  public void Init()
  {
    IsInit = false;
    StartCoroutine(Progress_Start());
  }

  //++ 초기화
  IEnumerator Progress_Start()
  {
    Manager_Game.Instance.CheckMemory("into Manager_Game_Texture.Init");

    TextureInfo = Find_TextureInfo(StageInfo.SliceCount);
    // With no matching mask info the coroutine ends here and IsInit stays false.
    if (TextureInfo == null)
      yield break;

    int nScale = 1;
    if (TextureInfo.SliceCount == StageInfo.SliceCount)
    {
      // A 512 maximum texture size takes the sheet's small mask variant.
      if (Global.MaxTextureSize == 512)
        Texture_Piece = TextureInfo.MaskTexture_Small;
      else
        Texture_Piece = TextureInfo.MaskTexture;
    }
    else if (TextureInfo.SliceCount < StageInfo.SliceCount)
    {
      // Integer division, e.g. 8 stage slices over a 4-slice sheet gives 2, and the mask is
      // resized to half its width and height.
      nScale = StageInfo.SliceCount / TextureInfo.SliceCount;
      Texture_Piece = Util.ResizeTexture(TextureInfo.MaskTexture, TextureInfo.MaskTexture.width / nScale, TextureInfo.MaskTexture.height / nScale);
    }

    Texture_Size = Global.MaxTextureSize;      // 전체 생성 텍스쳐 크기
    // The piece sheet holds its band variants as stacked rows, each Sliced_Size tall, and
    // Make_Texture_MaskColor indexes rows by this height.
    Sliced_Size = Texture_Piece.height;     // 1조각 생성될 텍스처 크기
    fSliceSize = (float)Texture_Piece.width / (float)StageInfo.SliceCount;
    fSliceDouble = fSliceSize * 2.0f;
    fSliceHalf = fSliceSize * 0.5f;
    Sliced_Double = Sliced_Size * 2;        // 1조각 생성될 텍스처 크기
    m_Half_Sliced_Size = Sliced_Size / 2;

    if (Document.Instance.IsLoadGame)
    {
      LoadGame();
    }
    else
    {
      LogTimer.Instance.Push();
      Manager_Game.Instance.CheckMemory("into Make_Texture_MaskColor");
      Make_Texture_MaskColor();   // 배경용 텍스쳐 생성
      Manager_Game.Instance.CheckMemory("exit Make_Texture_MaskColor");
      LogTimer.Instance.Pop("MGT Create Mask texture");
      Manager_Stage.Instance.Progress_Loading.Value = 50.0f;
      // Yielding one frame lets the 50 percent progress value show before the slow per-tile fill.
      yield return 0;

      LogTimer.Instance.Push();
      Manager_Game.Instance.CheckMemory("into Make_SlicedTexture_FloodFill");
      Make_SlicedTexture_FloodFill();   // 마스크 맞게 원본 텍스쳐 가공
      Manager_Game.Instance.CheckMemory("exit Make_SlicedTexture_FloodFill");
      LogTimer.Instance.Pop("==== MGT Make_SlicedTexture_Flood");
    }

    Manager_Game.Instance.CheckMemory("exit Manager_Game_Texture.Init");
    Manager_Stage.Instance.Progress_Loading.Value = 90.0f;
    yield return 0;

    // Runs after the fill so the large temporary colour arrays released above can be reclaimed.
    Resources.UnloadUnusedAssets();
    System.GC.Collect();

    IsInit = true;
  }

  // 마지막 상태 로드
  void LoadGame()
  {
    int nCnt = 0;
    TileInfo tileInfo = null;

    Manager_Stage.Instance.Texture_Pack = Manager_File.Load_Texture_Readable("pack.png");
    Manager_Stage.Instance.Texture_Pack.name = "TexturePack";

    Data_Save_ListRect saveRect = JsonUtility.FromJson<Data_Save_ListRect>(Manager_File.Load_String("rect.txt"));
    Manager_Stage.Instance.List_Rects = saveRect.Rects;
    saveRect = null;

    for (int y = 0; y < StageInfo.SliceCount; y++)
    {
      for (int x = 0; x < StageInfo.SliceCount; x++)
      {
        tileInfo = new TileInfo();
        tileInfo.LineX = x;
        tileInfo.LineY = y;
        tileInfo.MyTexture = null;
        // Same centre formula as the freshly generated tiles: half the doubled cell minus the
        // rect's X.
        tileInfo.CenterX = Sliced_Double / 2 - Manager_Stage.Instance.List_Rects[nCnt].X;
        tileInfo.CenterY = Sliced_Double / 2 - Manager_Stage.Instance.List_Rects[nCnt].Y;
        Manager_Stage.Instance.List_TileInfo.Add(tileInfo);

        nCnt++;
      }
    }
  }


  //++ 마스크 없이 원본 조각 텍스쳐 제작
  void Make_SlicedTexture_FloodFill()
  {
    Color[] originalColors = Manager_Stage.Instance.Texture_Source.GetPixels();
    Manager_Game.Instance.CheckMemory("TextureSource GetPixels");

    if (packTextureColor == null)
      packTextureColor = Util.FillTextureColors(Global.MaxTextureSize * 2, Global.MaxTextureSize * 2, new Color(0, 0, 0, 0));
    else
      Util.FillTextureColors(ref packTextureColor, new Color(0, 0, 0, 0));
    Manager_Game.Instance.CheckMemory("Util.FillTextureColors : packTextureColor");

    Manager_Stage.Instance.Texture_Pack = new Texture2D(Global.MaxTextureSize * 2, Global.MaxTextureSize * 2, TextureFormat.RGBA32, false);
    Manager_Game.Instance.CheckMemory("new TexturePack ");

    int mx, my;
    float pX, pY;
    float gScale = StageInfo.SliceCount * StageInfo.SliceCount;     // 조각모음 전체 사이즈
    // Spreads 60 progress points across all tiles, e.g. 8 slices gives 64 tiles at 0.9375 each.
    float perScale = 60.0f / (StageInfo.SliceCount * StageInfo.SliceCount);

    int nCnt = 0;
    for (int y = 0; y < StageInfo.SliceCount; y++)
    {
      for (int x = 0; x < StageInfo.SliceCount; x++)
      {
        mx = m_Half_Sliced_Size + Sliced_Size * x;
        my = m_Half_Sliced_Size + Sliced_Size * y;

        // Tile centre in mask pixels, e.g. fSliceSize 128 gives x = 1 at 64 + 128 = 192.
        pX = fSliceHalf + fSliceSize * x;
        pY = fSliceHalf + fSliceSize * y;

        RectInt rect = new RectInt();
        rect.Set(Sliced_Size * 2, Sliced_Size * 2, 0, 0);

        rect.Set((int)(fSliceDouble), (int)(fSliceDouble), 0, 0);   // 컷씬용 큰 사이즈로 설정

        Manager_Game.Instance.CheckMemory(string.Format("into Make_SlicedTexture_FloodFill for {0}:{1}", x, y));
        bCheckPosition = null;
        // A fresh visited grid per tile, so one tile's marks never block the next tile's fill.
        bCheckPosition = new bool[Sliced_Double + 1, Sliced_Double + 1];
        // The seed's pack position is (Sliced_Size, Sliced_Size), the middle of the tile's doubled
        // cell, which leaves room for tabs reaching past the tile square.
        FillTextureSlice_FloodFill(ref originalColors, ref randomMaskColor, ref packTextureColor,
          x, y, (int)pX, (int)pY, Sliced_Size, Sliced_Size, rect);    // 텍스쳐 만듬
        Manager_Game.Instance.CheckMemory(string.Format("exit Make_SlicedTexture_FloodFill for {0}:{1}", x, y));

        rect.X -= 2;    // 엣지 부분 처리, 가장자리 출력안되던 현상
        rect.Y -= 2;
        rect.EndX += 2;
        rect.EndY += 2;
        Manager_Stage.Instance.List_Rects.Add(rect);        // 저장

        TileInfo tileInfo = new TileInfo();
        tileInfo.LineX = x;
        tileInfo.LineY = y;
        tileInfo.MyTexture = null;
        tileInfo.CenterX = Sliced_Double / 2 - rect.X;
        tileInfo.CenterY = Sliced_Double / 2 - rect.Y;
        Manager_Stage.Instance.List_TileInfo.Add(tileInfo);

        Manager_Stage.Instance.Progress_Loading.Value += perScale;
        nCnt++;
      }
    }
    Manager_Game.Instance.CheckMemory("Prev SetPixels");

    Manager_Stage.Instance.Texture_Pack.SetPixels(packTextureColor);
    Manager_Game.Instance.CheckMemory("SetPixels");
    Manager_Stage.Instance.Texture_Pack.Apply();
    Manager_Game.Instance.CheckMemory("Apply");
    Manager_Game.Instance.CheckMemory("Apply Check");

    Document.Instance.Current_PlayGame = new Data_Play_Game();   // the previous game's pack and rects are overwritten: none to continue until SaveNewStage
    Document.Instance.SaveHeader();
    Manager_File.Write_TexturePng("pack.png", Manager_Stage.Instance.Texture_Pack);
    Manager_Game.Instance.CheckMemory("WriteTexturePng");
    Manager_Stage.Instance.Texture_Pack.name = "TexturePack2";

    // TileInfo 저장
    Data_Save_ListRect saveRect = new Data_Save_ListRect();
    saveRect.Rects = Manager_Stage.Instance.List_Rects;
    Manager_File.Save_String("rect.txt", JsonUtility.ToJson(saveRect));     // save 조각 저장
    saveRect = null;

    originalColors = null;
  }

  /// <summary>
  /// Scanline flood fill over a stack of seeds. Each popped seed is scanned right and then left
  /// along its row until an edge, a visited pixel or an alpha-0 mask pixel. Every filled pixel
  /// copies the source colour shaded by the mask and may queue the pixels above and below.
  /// </summary>
  void FillTextureSlice_FloodFill(ref Color[] sourceColors, ref Color[] maskColor, ref Color[] packColors,
    int posX, int posY, int _maskX, int _maskY, int _tX, int _tY, RectInt rect)
  {
    // The pack row stride is 2 * MaxTextureSize, so the shift is its log2: 11 for 1024 (2048 wide)
    // and 10 for 512 (1024 wide).
    int nHalfSH = 11;
    if (Global.MaxTextureSize == 512)
      nHalfSH = 10;

    listParam.Push(new fillParam(_maskX, _maskY, _tX, _tY));    // 배열 저장 (푸시)

    int nMask = -1;
    int nPack = -1;
    int nTX = -1;
    int nPosX = posX * Sliced_Double;
    int nPosY = posY * Sliced_Double;

    try
    {
      while (listParam.Count > 0)
      {
        float f;
        int n, m;
        fillParam param = listParam.Pop();          // 저장 리스트에서 꺼냄

        // Seeds outside the mask are dropped; the mask's width and height are Texture_Size.
        if (param.maskX < 0 || param.maskY < 0 || param.maskX > Texture_Size - 1 || param.maskY > Texture_Size - 1)
          continue;

        if (param.tY < rect.Y)
          rect.Y = param.tY;
        if (param.tY > rect.EndY)
          rect.EndY = param.tY;

        // Pack index is the cell origin plus the local offset, e.g. posX 1 with Sliced_Double 256
        // and tX 128 gives column 384.
        n = nPack = nPosX + param.tX 
          + ((nPosY + param.tY) << nHalfSH);               // pack Color의 배열 값 계산 (Sliced_Double * Sliced_Double)
        m = nMask = param.maskX + param.maskY * Global.MaxTextureSize;    // maskColor의 배열값(Texture_Size * Texture_Size)
        nTX = param.tX;

        for (int x = param.maskX; x < Texture_Size; x++)     // 오른쪽 라인 확인 (안쪽 내부)
        {
          // Stopping at Sliced_Double keeps the fill inside its own cell of the pack.
          if (nPack >= packColors.Length || nTX >= Sliced_Double)
            break;

          if (bCheckPosition[nTX, param.tY] == true)
            break;

          // An alpha-0 mask pixel is the cut line. It is marked visited and made opaque with the
          // pack's existing RGB, which after the clear is black, so each piece gets a dark
          // outline.
          if (maskColor[nMask].a == 0)
          {
            packColors[nPack].a = 1.0f;
            bCheckPosition[nTX, param.tY] = true;
            break;
          }

          if (nTX > rect.EndX)
            rect.EndX = nTX;

          // The mask's red channel scales brightness by 0.5 to 1.5; the neutral grey 127 gives
          // about 0.998, leaving the source colour nearly unchanged.
          f = maskColor[nMask].r + 0.5f;
          packColors[nPack].r = sourceColors[nMask].r * f;
          packColors[nPack].g = sourceColors[nMask].g * f;
          packColors[nPack].b = sourceColors[nMask].b * f;
          packColors[nPack].a = 1.0f;

          bCheckPosition[nTX, param.tY] = true;

          // The row above is handled now if it is outline, otherwise queued as a new seed at the
          // same column.
          if (param.maskY > 0 && param.tY > 0 && bCheckPosition[nTX, param.tY - 1] == false)
          {
            if (maskColor[nMask - Texture_Size].a == 0)
            {
              // One pack row up is 2 * MaxTextureSize entries back, matching the shift stride.
              packColors[nPack - Global.MaxTextureSize * 2].a = 1.0f;
              bCheckPosition[nTX, param.tY - 1] = true;
            }
            else
              listParam.Push(new fillParam(x, param.maskY - 1, nTX, param.tY - 1));
          }
          if (param.maskY + 1 < Texture_Size && param.tY + 1 < Sliced_Double && bCheckPosition[nTX, param.tY + 1] == false)
          {
            if (maskColor[nMask + Texture_Size].a == 0)
            {
              packColors[nPack + Global.MaxTextureSize * 2].a = 1.0f;
              bCheckPosition[nTX, param.tY + 1] = true;
            }
            else
              listParam.Push(new fillParam(x, param.maskY + 1, nTX, param.tY + 1));
          }

          nPack++;
          nMask++;
          nTX++;
        }

        // Starts one pixel left of the seed, because the right scan already covered the seed
        // itself.
        nPack = n - 1;
        nMask = m - 1;
        nTX = param.tX - 1;
        
        for (int x = param.maskX - 1; x >= 0; x--)     // 왼쪽 라인 확인 (안쪽 내부)
        {
          if (nPack >= packColors.Length || nTX < 0)
            break;

          if (bCheckPosition[nTX, param.tY] == true)
            break;

          if (maskColor[nMask].a == 0)
          {
            packColors[nPack].a = 1.0f;
            bCheckPosition[nTX, param.tY] = true;
            break;
          }

          if (nTX < rect.X)
            rect.X = nTX;

          f = maskColor[nMask].r + 0.5f;
          packColors[nPack].r = sourceColors[nMask].r * f;
          packColors[nPack].g = sourceColors[nMask].g * f;
          packColors[nPack].b = sourceColors[nMask].b * f;
          packColors[nPack].a = 1.0f;

          bCheckPosition[nTX, param.tY] = true;

          if (param.maskY > 0 && param.tY > 0 && bCheckPosition[nTX, param.tY - 1] == false)
          {
            if (maskColor[nMask - Texture_Size].a == 0)
            {
              packColors[nPack - Global.MaxTextureSize * 2].a = 1.0f;
              bCheckPosition[nTX, param.tY - 1] = true;
            }
            else
              listParam.Push(new fillParam(x, param.maskY - 1, nTX, param.tY - 1));
          }
          if (param.maskY + 1 < Texture_Size && param.tY + 1 < Sliced_Double && bCheckPosition[nTX, param.tY + 1] == false)
          {
            if (maskColor[nMask + Texture_Size].a == 0)
            {
              packColors[nPack + Global.MaxTextureSize * 2].a = 1.0f;
              bCheckPosition[nTX, param.tY + 1] = true;
            }
            else
              listParam.Push(new fillParam(x, param.maskY + 1, nTX, param.tY + 1));
          }

          nPack--;
          nMask--;
          nTX--;
        }
      }
    }
    catch (System.Exception)
    {
      // An exception abandons this tile's remaining seeds and leaves it partly filled.
      listParam.Clear();      // nothing of a failed tile is left for the next
    }
  }

  System.Collections.Generic.Stack<fillParam> listParam = new Stack<fillParam>();


  /// <summary>
  /// Builds a Sliced_Double square grid where entry [j, i] carries tX = j and tY = i, with mask
  /// coordinates left at zero. Sliced_Double must already be set.
  /// </summary>
  void Reset_ArrParam()
  {
    arrParam = new fillParam[Sliced_Double, Sliced_Double];
    for (int i = 0; i < Sliced_Double; i++)
    {
      for (int j = 0; j < Sliced_Double; j++)
      {
        arrParam[j, i].tX = j;
        arrParam[j, i].tY = i;
      }
    }
  }

  public bool IsInit;
  /// <summary>
  /// Full Texture_Size square mask, reused across stages and refilled with grey before each build.
  /// </summary>
  Color[] randomMaskColor;          // 각각의 조각에 대한 국부적인 마스크
  Color[] packTextureColor;         // 조각모음 텍스처, 모든 조각 완성
  fillParam[,] arrParam;
  bool[,] bCheckPosition;

  public float fSliceSize { get { return Manager_Stage.Instance.fSliceSize; } set { Manager_Stage.Instance.fSliceSize = value; } }
  public float fSliceDouble { get { return Manager_Stage.Instance.fSliceDouble; } set { Manager_Stage.Instance.fSliceDouble = value; } }
  public float fSliceHalf { get { return Manager_Stage.Instance.fSliceHalf; } set { Manager_Stage.Instance.fSliceHalf = value; } }
  int m_Half_Sliced_Size = -1;

  //++ 마스크 텍스쳐 생성, 가로/세로 띠를 합성해 조각 모양을 만들어 냄
  void Make_Texture_MaskColor()
  {
    if (randomMaskColor == null)
      randomMaskColor = Util.FillTextureColors(Texture_Size, Texture_Size, new Color32(127, 127, 127, 255));
    else
      Util.FillTextureColors(ref randomMaskColor, new Color32(127, 127, 127, 255));

    Manager_Game.Instance.CheckMemory("Util.FillTextureColors : randomMaskColor");
    
    Color sColor = Color.white;
    Color mColor = Color.white;

    int nY = -1;
    int sx, sy, mz;
    // E.g. Texture_Size 1024 and 8 slices give fPer 128 and fHalf -64, so boundary 0 gets a band
    // starting at row 64.
    float fPer = Texture_Size / (float)Manager_Stage.Instance.StageInfo.SliceCount;
    float fPer2 = fPer * 2;
    float fHalf = -fPer * 0.5f;
    Color[] sliceColors = Texture_Piece.GetPixels();
    for (int count = 0; count < StageInfo.SliceCount - 1; count++)  // 얘는 가로.... (조각 블록이 13개 있어 12번 하는게 맞음
    {
      nY = UnityEngine.Random.Range(0, TextureInfo.Mask_LineY);
      // The random offset is a whole number of tile widths, and sx wraps modulo the sheet width,
      // so the band repeats across the mask.
      int nStart = (int)(UnityEngine.Random.Range(0, TextureInfo.SliceCount) * fPer);

      for (int x = 0; x < Global.MaxTextureSize; x++)
      {
        for (int y = 0; y < Sliced_Size; y++)
        {
          sx = (x + nStart) % Texture_Piece.width;
          sy = Sliced_Size * nY + y;
          mz = (int)(fPer + fHalf + fPer * count + y); //조각 위치
          sColor = sliceColors[sx + sy * Texture_Piece.width];
          // The horizontal pass overwrites the grey outright, alpha included.
          randomMaskColor[x + mz * Texture_Size] = sColor;
        }
      }
    }

    for (int count = 0; count < StageInfo.SliceCount - 1; count++)      // 여기는 세로 NormalBand
    {
      nY = UnityEngine.Random.Range(0, TextureInfo.Mask_LineY);
      int nStart = (int)(UnityEngine.Random.Range(0, TextureInfo.SliceCount) * fPer);

      for (int x=0;x< Global.MaxTextureSize; x++)
      {
        for (int y = 0; y < Sliced_Size; y++)                                                       // 얘는 작은 폭만큼 알파 값을 적용
        {
          sx = (x + nStart) % Texture_Piece.width;
          sy = Sliced_Size * nY + y;

          mz = (int)(fPer + fHalf + fPer * count + y);      // 조각 위치
          sColor = sliceColors[sx + sy * Texture_Piece.width];       // 마스크 텍스처의 픽셀 각각 컬러
          // Read before writing, so it holds the grey fill or a horizontal band pixel laid down
          // earlier.
          mColor = randomMaskColor[mz + x * Texture_Size];   // 마스크 픽셀별 색상

          randomMaskColor[mz + x * Texture_Size] = sColor;

          // Overlay blend: a darker base multiplies and a lighter base screens. Grey 127 is below
          // the threshold, so plain grey cells take 2 * s * 0.498, which is about s.
          if (mColor.r < 0.5019608f)  // 127 / 255 = 0.4980392 
            randomMaskColor[mz + x * Texture_Size] = 2.0f * sColor * mColor;
          else
            randomMaskColor[mz + x * Texture_Size] = Color.white - 2 * (Color.white - sColor) * (Color.white - mColor);

          // Either band being nearly transparent keeps the cut, so vertical and horizontal
          // outlines both survive where they cross.
          if (sColor.a < 0.2f || mColor.a < 0.2f)
          {
            randomMaskColor[mz + x * Texture_Size].a = 0.0f;
          }
        }
      }
    }
  }
}

/// <summary>
/// maskX and maskY address the full mask and source textures, while tX and tY are local to the
/// tile's cell in the pack.
/// </summary>
public struct fillParam
{
  public int maskX, maskY;
  public int tX, tY;

  public fillParam(int _maskX, int _maskY, int _tX, int _tY)
  {
    maskX = _maskX;
    maskY = _maskY;
    tX = _tX;
    tY = _tY;
  }
}

public class Data_Save_ListRect
{
  public List<RectInt> Rects;
}
