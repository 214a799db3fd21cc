// Stand-in for the engine's Rigidbody and Collision: a body keeps its values; once woken it flies under gravity until it touches a solid collider, where it stops and both get OnCollisionEnter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public class Collision
    {
        internal Collision(Collider collider, Vector3 relativeVelocity) { this.collider = collider; this.relativeVelocity = relativeVelocity; }

        /// <summary>The collider that was hit.</summary>
        public Collider collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector3 relativeVelocity { get; }
    }

    /// <summary>
    /// A body starts asleep where the scene put it (as if resting on something). Setting its velocity, adding a force or torque,
    /// or making it non-kinematic wakes it, as in the engine; each fixed step an awake, non-kinematic body moves by its
    /// velocity (plus gravity) and spin, and sleeps again, stopped, when it newly touches a solid collider.
    /// </summary>
    public class Rigidbody : Component
    {
        Vector3 _velocity, _angularVelocity;
        bool _isKinematic, awake;

        public Vector3 velocity { get { return _velocity; } set { _velocity = value; awake = true; } }
        public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; awake = true; } }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public bool isKinematic
        {
            get { return _isKinematic; }
            set { if (_isKinematic && !value) awake = true; _isKinematic = value; }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (_isKinematic) return;
            velocity += Change(force, mode);
        }

        public void AddTorque(Vector3 torque)
        {
            if (_isKinematic) return;
            angularVelocity += Change(torque, ForceMode.Force);
        }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Impulse: return f / m;
                case ForceMode.VelocityChange: return f;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                default: return f / m * Time.fixedDeltaTime;
            }
        }

        public bool IsSleeping() { return _velocity.sqrMagnitude < 1e-6f && _angularVelocity.sqrMagnitude < 1e-6f; }

        /// <summary>One fixed step of an awake body; called by the stand-in's physics step.</summary>
        internal void Step(float dt)
        {
            if (!awake || _isKinematic || destroyed || !gameObject.activeInHierarchy) return;
            if (useGravity) _velocity += Physics.gravity * dt;
            Collider[] mine = Physics.LiveColliders().Where(c => !c.isTrigger && c.attachedRigidbody == this).ToArray();
            var before = Touching(mine);
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;
            transform.position = pos + _velocity * dt;
            if (_angularVelocity.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(_angularVelocity.magnitude * dt * Mathf.Rad2Deg, _angularVelocity.normalized) * rot;
            var hits = Touching(mine).Where(p => !before.Contains(p)).ToList();
            if (hits.Count == 0) return;
            transform.position = pos;
            transform.rotation = rot;
            Vector3 v = _velocity;
            _velocity = _angularVelocity = Vector3.zero;
            awake = false;
            foreach (var (own, other) in hits)
            {
                Rigidbody otherBody = other.attachedRigidbody;
                Vector3 relative = v - (otherBody != null ? otherBody._velocity : Vector3.zero);
                Physics.Notify(own, "OnCollisionEnter", new Collision(other, relative));
                Physics.Notify(other, "OnCollisionEnter", new Collision(own, relative));
            }
        }

        HashSet<(Collider, Collider)> Touching(Collider[] mine)
        {
            var set = new HashSet<(Collider, Collider)>();
            if (mine.Length == 0) return set;
            foreach (Collider other in Physics.LiveColliders())
            {
                if (other.isTrigger || other.attachedRigidbody == this) continue;
                foreach (Collider own in mine)
                    if (Physics.CanTouch(own, other) && Physics.Overlap(own, other)) set.Add((own, other));
            }
            return set;
        }
    }
}
