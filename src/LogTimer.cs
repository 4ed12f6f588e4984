/*
 * Lazily created singleton that times nested spans on a stack of Time.realtimeSinceStartup values,
 * a clock that ignores timeScale. Calling Pop without a matching Push throws
 * InvalidOperationException.
 */
using System.Collections.Generic;
using UnityEngine;

// Timing log: Push starts a span, Pop logs its time.
public class LogTimer
{
    private static LogTimer m_this = null;

    public static LogTimer Instance
    {
        get
        {
            if (m_this == null)
            {
                m_this = new LogTimer();
            }
            return m_this;
        }
    }

    Stack<float> m_Stack = new Stack<float>();

    public void Push()
    {
        m_Stack.Push(Time.realtimeSinceStartup);
    }

    public void Pop(string str)
    {
        // The most recent Push is matched first, so spans nest.
        float fTime = Time.realtimeSinceStartup - m_Stack.Pop();
        Debug.Log(string.Format("[LogTimer] {0} : {1:0.000}s", str, fTime));
    }
}
