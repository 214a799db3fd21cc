// Stand-in for the engine's Collider, BoxCollider, SphereCollider and MeshCollider: shapes kept as an oriented box (or a sphere) that the stand-in's raycasts, contacts and triggers test.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>Whether the stand-in's physics sees this collider now.</summary>
        internal bool Active { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

        /// <summary>The shape as a box in world space: centre, rotation and half size. A plain Collider (and a MeshCollider) is a unit box scaled by the transform.</summary>
        internal virtual void GetBox(out Vector3 center, out Quaternion rotation, out Vector3 half)
        {
            center = transform.position;
            rotation = transform.rotation;
            half = Abs(transform.lossyScale) * 0.5f;
        }

        /// <summary>A sphere shape's world centre and radius; false for box shapes.</summary>
        internal virtual bool GetSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero; radius = 0f;
            return false;
        }

        /// <summary>The world axis-aligned box around the shape.</summary>
        internal void GetBounds(out Vector3 min, out Vector3 max)
        {
            GetBox(out Vector3 c, out Quaternion r, out Vector3 h);
            Vector3 e = Abs(r * new Vector3(h.x, 0f, 0f)) + Abs(r * new Vector3(0f, h.y, 0f)) + Abs(r * new Vector3(0f, 0f, h.z));
            min = c - e; max = c + e;
        }

        /// <summary>Where a ray from outside the shape first meets it; a ray starting inside hits nothing, as in the engine.</summary>
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            GetBox(out Vector3 c, out Quaternion rot, out Vector3 h);
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (origin - c), ld = inv * direction;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, half = { h.x, h.y, h.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (axis < 0 || near < 0f) return false;
            float[] n = new float[3];
            n[axis] = d[axis] > 0f ? -1f : 1f;
            distance = near;
            normal = rot * new Vector3(n[0], n[1], n[2]);
            return true;
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetBox(out Vector3 c, out Quaternion rotation, out Vector3 half)
        {
            c = transform.TransformPoint(center);
            rotation = transform.rotation;
            half = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool GetSphere(out Vector3 c, out float r)
        {
            c = transform.TransformPoint(center);
            r = Math.Abs(radius) * MaxAbs(transform.lossyScale);
            return true;
        }

        internal override void GetBox(out Vector3 c, out Quaternion rotation, out Vector3 half)
        {
            GetSphere(out c, out float r);
            rotation = Quaternion.identity;
            half = new Vector3(r, r, r);
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            GetSphere(out Vector3 c, out float r);
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, direction), k = oc.sqrMagnitude - r * r;
            if (k <= 0f) return false;
            float disc = b * b - k;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = (origin + direction * t - c).normalized;
            return true;
        }
    }

    /// <summary>Its shape is a unit box scaled by the transform (the placeholder meshes carry no geometry).</summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }
}
