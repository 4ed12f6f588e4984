using UnityEngine;

public class FSM_Base : MonoBehaviour {

	public FSM_Base()
    {

    }
}
