// Stand-in for the engine's Renderer, MeshRenderer, SkinnedMeshRenderer and SpriteRenderer: components that keep their materials and blend shape weights, and draw nothing.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool _enabled = true;
        Material[] slots = new Material[0];

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                bool wasVisible = isVisible;
                _enabled = value;
                if (wasVisible && !isVisible)
                    foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>()) Engine.SendMessageTo(script, "OnBecameInvisible");
            }
        }

        /// <summary>Visible while enabled on an active object whose position an enabled camera has in view.</summary>
        public bool isVisible { get { return _enabled && !destroyed && gameObject.activeInHierarchy && Camera.InView(transform.position); } }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { if (slots.Length == 0) slots = new Material[1]; slots[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>The first material, made this renderer's own copy the first time it is read.</summary>
        public Material material
        {
            get { return slots.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        /// <summary>All the materials, each made this renderer's own copy the first time it is read.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++) Own(i);
                return (Material[])slots.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(int i)
        {
            Material m = slots[i];
            if (m == null || m.owner == this) return m;
            slots[i] = new Material(m) { name = m.name + " (Instance)", owner = this };
            return slots[i];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly List<float> weights = new List<float>();

        public float GetBlendShapeWeight(int index) { return index < weights.Count ? weights[index] : 0f; }

        public void SetBlendShapeWeight(int index, float value)
        {
            while (weights.Count <= index) weights.Add(0f);
            weights[index] = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
    }
}
