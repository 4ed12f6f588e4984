/*
 * Empty MonoBehaviour base plus the delegate types the preview state machine binds.
 */
using UnityEngine;

public class FSM_Base : MonoBehaviour {

	public FSM_Base()
    {

    }
}

public delegate System.Collections.IEnumerator Delegate_FSM();
public delegate void Delegate_FSM_Update();
