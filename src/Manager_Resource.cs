using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Scene singleton for inspector-assigned assets. Instance stays null until Awake runs.
/// </summary>
public class Manager_Resource : MonoBehaviour
{
    #region Singleton Class: Manager_Resource
    private static Manager_Resource m_this = null;
    /// Manager_Resource Instance
    /// <value> Get current Manager_Resource.</value>
    public static Manager_Resource Instance
    {
        get
        {
            return m_this;
        }
    }

    /// <summary>
    ///  1. Setting this gameObejct the captain at hierarchy.
    /// </summary>
    void Awake()
    {
        m_this = this;
    }
    #endregion

    // Unit_Tile
    public Unit_Tile Prefab_UnitTile;
    // Empty background image
    public Texture Texture_EmptyBG;
   
    // Catergory sprites
    public List<Sprite> List_CategorySprites = new List<Sprite>();
    // List of texture2D
    public List<Texture2D> List_Textures = new List<Texture2D>();
    // List of promotion data
    public List<Data_Promotion> List_Promotions = new List<Data_Promotion>();
}

// Promotion game data
[System.Serializable]
public class Data_Promotion
{
    /// <summary>
    /// Serializable so List_Promotions entries can be edited in the inspector. Each entry carries
    /// separate Google and iOS store links.
    /// </summary>
    public string Str_Title;
    public string Str_Desc;
    public string Str_AppLink_Google;
    public string Str_AppLink_iOS;
    public Texture2D Texture_Icon;
    public Texture2D Texture_Image;
}
