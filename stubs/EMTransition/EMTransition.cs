// Stand-in for EMTransition (screen transition asset): Play() covers the screen by raising its Graphic's alpha from 0 to 1 over duration.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EMTransition : MonoBehaviour
{
    public float duration = 0.5f;

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(Transition());
    }

    IEnumerator Transition()
    {
        Graphic graphic = GetComponent<Graphic>();
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            SetAlpha(graphic, t / duration);
            yield return null;
        }
        SetAlpha(graphic, 1);
    }

    static void SetAlpha(Graphic graphic, float alpha)
    {
        if (graphic == null)
            return;
        Color c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }
}
