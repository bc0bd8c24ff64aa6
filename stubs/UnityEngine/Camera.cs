// Part of the engine stand-in: Camera, which draws nothing but projects points between world, viewport and screen.
namespace UnityEngine
{
    /// <summary>
    /// Conventions, as in the engine: the camera looks along its transform's forward (+z) with +y up;
    /// fieldOfView is the vertical angle in degrees; viewport (0,0) is the bottom left and (1,1) the
    /// top right; screen points are pixels from the bottom left over Screen.width x Screen.height; the
    /// z of a viewport or screen point is the distance in front of the camera along its forward axis.
    /// The camera's position and rotation are used, not its scale.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height: the screen's.</summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>The camera of the object tagged "MainCamera", if it is enabled.</summary>
        public static Camera main
        {
            get
            {
                GameObject tagged = GameObject.FindGameObjectWithTag("MainCamera");
                if (tagged == null)
                {
                    return null;
                }
                Camera camera = tagged.GetComponent<Camera>();
                return camera != null && camera.enabled ? camera : null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            float halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>The ray under a screen point: it starts on the near clip plane and runs away from the camera's position.</summary>
        internal void ScreenRay(Vector3 position, out Vector3 origin, out Vector3 direction)
        {
            origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            direction = (origin - transform.position).normalized;
        }

        /// <summary>Half the height of the view at that distance in front of the camera.</summary>
        private float HalfHeight(float depth)
        {
            return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }
    }
}
