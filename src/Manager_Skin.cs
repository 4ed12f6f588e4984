/*
 * Applies visual themes: a background index swaps the stage background texture, and a skin index
 * loads a sprite set from Resources and overrides every UI Image whose sprite name matches one in
 * that set. Skin 0 is the default look and uses no overrides. Sprites loaded for the previous skin
 * are unloaded after each switch, and Change_Object_Skin applies the current set to objects
 * created later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Manager_Skin : MonoBehaviour {
   
    private bool isInit;

	public int SkinIndex;
    public int BGIndex;

    public List<Sprite> List_LoadedSprite = new List<Sprite>();
    public List<Texture> List_Background = new List<Texture>();

    #region Singleton Class: Manager_Resource_Skin
    private static Manager_Skin m_this = null;
    public static Manager_Skin Instance
    {
        get
        {
            return m_this;
        }
    }

    void Awake()
    {
        m_this = this;
    }
    #endregion

    public void Change_Background(int nBackgroundIndex)
    {
        // A repeated index returns early, so Option and the stage texture change only on a real
        // switch.
        if (BGIndex == nBackgroundIndex)
            return;

        BGIndex = nBackgroundIndex;
        Document.Instance.Option.BackgroundIndex = BGIndex;

        Manager_Stage.Instance.Image_Stage_Background.texture = List_Background[BGIndex];
    }

    //change object skin
    public void Change_Object_Skin(GameObject obj)
    {
        // The default skin needs no work, because an Image shows its own sprite while
        // overrideSprite is unset.
        if (SkinIndex == 0)
            return;

        Image[] imgs = obj.GetComponentsInChildren<Image>();

        for (int i = 0; i < imgs.Length; i++)
        {
            if (imgs[i] == null)
                continue;
            if (imgs[i].sprite == null)
                continue;

            // Matching is by name: a loaded sprite named like the original replaces it, and images
            // with no match keep their look.
            Sprite temp = Find_Sprite(imgs[i].sprite.name, List_LoadedSprite);
            if (temp != null)
                imgs[i].overrideSprite = temp;
        }
    }
    public void Change_Skin(int nSkinIndex)
    {
        if (SkinIndex == nSkinIndex)
        {
            return;
        }
        SkinIndex = nSkinIndex;

        Document.Instance.Option.SkinIndex = SkinIndex;

        // The old set is copied before clearing so it can be unloaded after the images point at
        // the new sprites.
        List<Sprite> oldSprite = new List<Sprite>();
        oldSprite.AddRange(List_LoadedSprite);
        List_LoadedSprite.Clear();

        if (nSkinIndex != 0)
        {
            // The folder name is the index padded to two digits, so skin 3 loads from skin_03.
            Sprite[] sprs = Resources.LoadAll<Sprite>(string.Format("skin_{0:00}", nSkinIndex));
            List_LoadedSprite.AddRange(sprs);
            // FindObjectsOfTypeAll also returns inactive images, so hidden UI is reskinned as
            // well.
            Image[] imgs = Resources.FindObjectsOfTypeAll<Image>();

            for (int i = 0; i < imgs.Length; i++)
            {
                if (imgs[i] == null)
                    continue;
                if (imgs[i].sprite == null)
                    continue;

                Sprite temp = Find_Sprite(imgs[i].sprite.name, List_LoadedSprite);
                if (temp != null)
                    imgs[i].overrideSprite = temp;
            }
        }
        else
        {
            Image[] imgs = Resources.FindObjectsOfTypeAll<Image>();

            for (int i = 0; i < imgs.Length; i++)
            {
                // Clearing the overrides restores each image's own sprite.
                imgs[i].overrideSprite = null;
            }
        }

        if (oldSprite.Count > 0)
        {
            for (int i = 0; i < oldSprite.Count; i++)
            {
                Resources.UnloadAsset(oldSprite[i]);
                oldSprite[i] = null;
            }
        }

        Resources.UnloadUnusedAssets();
    }

    private Sprite Find_Sprite(string sprName, List<Sprite> listSpr)
    {
        return listSpr.Find(delegate(Sprite obj)
        {
            return obj.name == sprName;
        });
    }
}
