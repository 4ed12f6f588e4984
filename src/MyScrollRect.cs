/*
 * Extends ScrollRect to keep the horizontal scrollbar's handle size at zero, setting it again
 * after every base LateUpdate and layout rebuild, where the base class may resize it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyScrollRect : ScrollRect {
    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (horizontalScrollbar)
        {
            horizontalScrollbar.size = 0;
        }
    }

    public override void Rebuild(CanvasUpdate executing)
    {
        base.Rebuild(executing);

        if (horizontalScrollbar)
        {
            horizontalScrollbar.size = 0;
        }
    }
}
