// Stand-in for the engine's Camera: Camera.main by tag, and screen/world conversions by perspective maths on Screen.width/height.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>The first enabled Camera on an active object tagged "MainCamera".</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        /// <summary>Whether an enabled camera on an active object has the point in front of it, on its screen, between its clip planes.</summary>
        internal static bool InView(Vector3 point)
        {
            return FindObjectsOfType<Camera>().Any(c =>
            {
                Vector3 s = c.WorldToScreenPoint(point);
                return c.enabled && s.z > c.nearClipPlane && s.z < c.farClipPlane && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;
            });
        }

        /// <summary>The camera-space direction (z = 1) through a screen point.</summary>
        Vector3 Through(Vector3 screen)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((2f * screen.x / Screen.width - 1f) * tan * aspect, (2f * screen.y / Screen.height - 1f) * tan, 1f);
        }

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 local = Through(pos);
            return new Ray(transform.position + transform.rotation * (local * nearClipPlane), transform.rotation * local);
        }

        /// <summary>The world point under the screen point at pos.z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * (Through(position) * position.z);
        }

        /// <summary>The screen point (in pixels, z = depth in front of the camera) of a world point.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float x = local.x / (local.z * tan * aspect), y = local.y / (local.z * tan);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
