using UnityEngine;

// An effect prefab's script: Manager_Effect clones, plays and destroys it.
public class Control_Effect : MonoBehaviour
{
}
