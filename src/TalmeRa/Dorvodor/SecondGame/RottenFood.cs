/*
 * Holdable food that, once base initialization succeeds, tints its own MeshRenderer material with
 * visualColor; a failed base initialization skips the tint.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.SecondGame
{
    public class RottenFood : HoldableObject
    {
        public Color visualColor;

        public override bool Initialize()
        {
            if (!base.Initialize()) { return false; }

            GetComponent<MeshRenderer>().material.color = this.visualColor;
            return true;
        }
    }
}
