/*
 * Rocks its object a quarter turn on x, ping-ponging endlessly.
 */
using UnityEngine;

public class RotateSample : MonoBehaviour
{
    void Start()
    {
        iTween.RotateBy(this.gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
    }
}
