/*
 * Extension helpers for UI objects: a visibility test that walks the transform hierarchy, and a
 * canvas alpha fade built on SimpleTween.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.raldaRex.dv8.util
{
    public static class UtilityUI
    {
        public static bool IsVisible(this GameObject go)
        {
            return IsVisible(go.transform);
        }

        public static bool IsVisible(this Component component)
        {
            return IsVisible(component.transform);
        }

        public static bool IsVisible(this Transform transform)
        {
            if (null == transform)
            {
                return false;
            }

            // Visible only if the object and every ancestor have activeSelf set; one inactive
            // parent hides it.
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (!current.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null without a CanvasRenderer; otherwise fades its alpha from from to to over
        /// time with sine easing and returns the running tween.
        /// </summary>
        public static SimpleTween TweenCanvasAlpha(GameObject go, float time, float from, float to)
        {
            CanvasRenderer cRenderer = go.GetComponent<CanvasRenderer>();
            
            if(cRenderer == null)
                return null;
            
            SimpleTween tween = new SimpleTween();
            
            tween.gameObject = go;
            tween.easeType = LeanTweenType.easeInOutSine;
            tween.Run(time, from, to, (float scaleVal) => { cRenderer.SetAlpha(scaleVal); });
            return tween;
        }
    }
}
