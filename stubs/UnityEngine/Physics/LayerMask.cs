// Stand-in for the engine's LayerMask: a bit mask of layers, and the layer names (the engine's built-ins and the layers src names, from 8 up).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "HeldObject"; names[9] = "HeldObjectInHand"; names[10] = "IgnoreCollisionWithSelf"; names[11] = "PlayerOnly";
        }

        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int bits) { return new LayerMask { mask = bits }; }

        /// <summary>The layer's number, or -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int bits = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) bits |= 1 << layer;
            }
            return bits;
        }
    }
}
