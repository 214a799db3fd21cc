// Stand-in for the engine's CharacterController: an upright capsule (kept as its box) that Move/SimpleMove slide axis by axis, stopping where a move would push deeper into a solid collider.
using System;

namespace UnityEngine
{
    public class CharacterController : Collider
    {
        float fallSpeed;

        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;

        /// <summary>Whether the last move was stopped going down.</summary>
        public bool isGrounded { get; private set; }

        internal override void GetBox(out Vector3 c, out Quaternion rotation, out Vector3 half)
        {
            c = transform.TransformPoint(center);
            rotation = Quaternion.identity;
            half = Vector3.Scale(new Vector3(radius, Math.Max(height / 2f, radius), radius), Abs(transform.lossyScale));
        }

        /// <summary>Moves by motion along x, then z, then y; an axis whose move is blocked is left out.</summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Slide(new Vector3(motion.x, 0f, 0f));
            Slide(new Vector3(0f, 0f, motion.z));
            isGrounded = !Slide(new Vector3(0f, motion.y, 0f)) && motion.y < 0f;
        }

        /// <summary>Moves at speed (units a second) over this frame, ignoring speed.y; falls with gravity until grounded.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            if (!enabled) return false;
            fallSpeed = (isGrounded ? 0f : fallSpeed) + Physics.gravity.y * Time.deltaTime;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }

        bool Slide(Vector3 step)
        {
            if (step.sqrMagnitude == 0f) return true;
            Vector3 start = transform.position;
            GetBox(out Vector3 from, out _, out _);
            transform.position = start + step;
            foreach (Collider other in Physics.LiveColliders())
            {
                if (other.isTrigger || other.transform.IsChildOf(transform) || !Physics.CanTouch(this, other) || !Physics.Overlap(this, other)) continue;
                other.GetBox(out Vector3 oc, out _, out _);
                if (!Overlapped(other, start) || Vector3.Dot(oc - from, step) > 0f)
                {
                    transform.position = start;
                    return false;
                }
            }
            return true;
        }

        bool Overlapped(Collider other, Vector3 at)
        {
            Vector3 now = transform.position;
            transform.position = at;
            bool result = Physics.Overlap(this, other);
            transform.position = now;
            return result;
        }
    }
}
