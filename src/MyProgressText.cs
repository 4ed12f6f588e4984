/*
 * Setting Value stores it and writes its whole part followed by "%" into the first Text below,
 * inactive ones included.
 */
using UnityEngine;
using UnityEngine.UI;

// Loading progress shown as "N%" in its Text.
public class MyProgressText : MonoBehaviour
{
    float m_Value = 0.0f;

    public float Value
    {
        get { return m_Value; }
        set
        {
            m_Value = value;
            Text text = GetComponentInChildren<Text>(true);
            if (text != null)
            {
                // The cast truncates, so 99.9 shows as "99%".
                text.text = string.Format("{0}%", (int)m_Value);
            }
        }
    }
}
