/*
 * Puzzle tile that shows one puzzle's thumbnail and star count under a Manager_MainMenu parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class Control_Puzzle_Image : MonoBehaviour
{
    public Button   	MyButton;
    public RawImage	    Image;
    public Manager_MainMenu  Parents_Control;
    public DB_User_Puzzle_Info_Statistics Data;
    public bool IsDetailMenu = false;

    public Image[]		Icon_Star;

    public void Init( Manager_MainMenu parentsControl, DB_User_Puzzle_Info_Statistics data, bool isSettingMenu = false )
    {
        Parents_Control	= parentsControl;
        Data			= data;

        // Category 99 outside the setting menu leaves the image and stars untouched. Otherwise the
        // thumbnail is copied and star i is active only when i < data.S, e.g. S = 3 shows the
        // first three.
        if (data.Category == 99 && isSettingMenu == false)
        {
        }
        else
        {
            Image.texture = data.Texture_Thumb;

            for (int i = 0; i < Icon_Star.Length; ++i)
                Icon_Star[i].transform.parent.gameObject.SetActive(true);

            for (int i = 0; i < Icon_Star.Length; ++i)
            {
                if (data.S >= i + 1)
                    Icon_Star[i].gameObject.SetActive(true);
                else
                    Icon_Star[i].gameObject.SetActive(false);
            }
        }

        IsDetailMenu = isSettingMenu;
    }

    public void OnClick_Delete()
    {
    }

    public void OnClick_This()
    {
    }
}
