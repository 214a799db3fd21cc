// Stand-in for the engine's Physics and RaycastHit: raycasts against the live colliders' shapes, ignored collider pairs, and each fixed step the bodies' motion and the trigger enter/exit messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider; this.point = point; this.normal = normal; this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        /// <summary>The hit Rigidbody's transform, or the collider's when it has none.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast, as the engine's default raycast mask.</summary>
        const int DefaultRaycastLayers = ~(1 << 2);

        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }

        /// <summary>The nearest enabled collider on an active object, in the layer mask, within maxDistance (triggers too unless told to ignore them).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(RaycastHit);
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.Raycast(origin, dir, out float d, out Vector3 n) || d > best) continue;
                best = d;
                hitInfo = new RaycastHit(c, origin + dir * d, n, d);
                found = true;
            }
            return found;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        // ---- the stand-in's step ----

        internal static IEnumerable<Collider> LiveColliders() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled); }

        /// <summary>Whether two colliders may touch: not an ignored pair, and not both on the layer named for ignoring itself.</summary>
        internal static bool CanTouch(Collider a, Collider b)
        {
            if (a == b || ignored.Contains((a, b))) return false;
            int self = LayerMask.NameToLayer("IgnoreCollisionWithSelf");
            return !(a.gameObject.layer == self && b.gameObject.layer == self);
        }

        /// <summary>Spheres by distance; a sphere and a box by the box's bounds; boxes by their bounds.</summary>
        internal static bool Overlap(Collider a, Collider b)
        {
            bool sa = a.GetSphere(out Vector3 ca, out float ra), sb = b.GetSphere(out Vector3 cb, out float rb);
            if (sa && sb) return (ca - cb).sqrMagnitude < (ra + rb) * (ra + rb);
            if (sa || sb)
            {
                Collider box = sa ? b : a;
                Vector3 c = sa ? ca : cb;
                float r = sa ? ra : rb;
                box.GetBounds(out Vector3 min, out Vector3 max);
                Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
                return (p - c).sqrMagnitude < r * r;
            }
            a.GetBounds(out Vector3 amin, out Vector3 amax);
            b.GetBounds(out Vector3 bmin, out Vector3 bmax);
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        /// <summary>Sends a physics message to the collider's object, and to its Rigidbody's object when that is another one.</summary>
        internal static void Notify(Collider self, string message, object arg)
        {
            if (Object.IsNull(self)) return;
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            foreach (Component c in go.GetComponents<Component>()) if (!Object.IsNull(c)) Engine.SendMessageTo(c, message, arg);
            if (rb != null && rb.gameObject != go)
                foreach (Component c in rb.gameObject.GetComponents<Component>()) if (!Object.IsNull(c)) Engine.SendMessageTo(c, message, arg);
        }

        /// <summary>Whether the collider belongs to a moving thing: an object with a Rigidbody (or under one) or a CharacterController.</summary>
        static bool IsBody(Collider c) { return c.attachedRigidbody != null || c.gameObject.GetComponent<CharacterController>() != null; }

        /// <summary>Moves the awake bodies, then sends OnTriggerEnter/Exit for each pair of overlapping colliders where one is a trigger and one belongs to a body.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(dt);

            Collider[] all = LiveColliders().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider body in all)
            {
                if (!IsBody(body)) continue;
                Rigidbody rb = body.attachedRigidbody;
                foreach (Collider other in all)
                {
                    if (!body.isTrigger && !other.isTrigger || other.gameObject == body.gameObject || rb != null && other.attachedRigidbody == rb) continue;
                    if (!CanTouch(body, other) || !Overlap(body, other)) continue;
                    now.Add(body.GetInstanceID() < other.GetInstanceID() ? (body, other) : (other, body));
                }
            }
            // A pair whose collider was disabled, deactivated or destroyed is dropped without OnTriggerExit, as in the engine.
            var exits = inside.Where(p => !now.Contains(p) && p.Item1.Active && p.Item2.Active).ToList();
            var enters = now.Where(p => !inside.Contains(p)).ToList();
            inside = now;
            foreach (var (a, b) in exits) { Notify(a, "OnTriggerExit", b); Notify(b, "OnTriggerExit", a); }
            foreach (var (a, b) in enters) { Notify(a, "OnTriggerEnter", b); Notify(b, "OnTriggerEnter", a); }
        }

        internal static void Reset()
        {
            ignored.Clear();
            inside.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }
    }
}
