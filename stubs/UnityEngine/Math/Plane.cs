// Stand-in for the engine's Plane: a unit normal and a signed distance, made from three points.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;

        // Points p on the plane satisfy Dot(normal, p) + distance == 0.
        public float distance { get; set; }
        public Vector3 normal { get => _normal; set => _normal = value; }

        // Through three points; seen with a, b, c going clockwise, the normal points at the viewer.
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Cross(b - a, c - a).normalized;
            distance = -Vector3.Dot(_normal, a);
        }
    }
}
