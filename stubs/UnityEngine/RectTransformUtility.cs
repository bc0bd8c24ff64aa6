// Part of the engine stand-in: RectTransformUtility, screen points to and from UI rectangles through a camera.
namespace UnityEngine
{
    /// <summary>A null camera stands for an overlay canvas, whose world units are screen pixels.</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>
        /// Where the ray under the screen point meets the rectangle's plane, in the rectangle's local
        /// space; false (and zero) if it does not meet it in front of the camera. Without a camera
        /// the line through the pixel along +z is used.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
                direction = Vector3.forward;
            }
            else
            {
                cam.ScreenRay(screenPoint, out origin, out direction);
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(direction, normal);
            if (Mathf.Approximately(facing, 0f))
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / facing;
            if (distance < 0f && cam != null)
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
