// Stand-in for the engine's Plane: a unit normal and a signed distance, with ray casts against it.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;

        // Points p on the plane satisfy Dot(normal, p) + distance == 0.
        public float distance { get; set; }
        public Vector3 normal { get => _normal; set => _normal = value; }

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            distance = -Vector3.Dot(_normal, inPoint);
        }

        // Through three points; seen with a, b, c going clockwise, the normal points at the viewer.
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Cross(b - a, c - a).normalized;
            distance = -Vector3.Dot(_normal, a);
        }

        // Signed: positive on the side the normal points to.
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(_normal, point) + distance;

        // True when the ray meets the plane ahead of its origin; enter is the distance along the ray
        // (0 when parallel, negative when the plane is behind).
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, _normal);
            float toPlane = -Vector3.Dot(ray.origin, _normal) - distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
