/*
 * Holds an inspector-assigned list of sprites for other components to use.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyPacked_Sprite : MonoBehaviour {
    public List<Sprite> List_Sprites = new List<Sprite>();
}
