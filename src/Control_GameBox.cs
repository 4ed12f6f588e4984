/*
 * Exposes the component through the static Instance property, which reads m_this.
 */
using UnityEngine;
using UnityEngine.UI;

public class Control_GameBox : MonoBehaviour {
	
	private static Control_GameBox		m_this = null;
	public static Control_GameBox Instance{
		get{
			return m_this;
		}
	}
	public void Init() {

	}
}
