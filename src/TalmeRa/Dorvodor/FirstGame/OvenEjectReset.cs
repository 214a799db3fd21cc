/*
 * Added to an object ejected from the oven: either Initalize overload stores the oven colliders
 * and the object's colliders, and on the first collision it re-enables collision between every
 * oven and object collider pair, moves the object to the "HeldObject" layer and removes itself.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class OvenEjectReset : MonoBehaviour
	{
		private Collider[] ovenColliders;
		private Collider[] objectColliders;
		public void Initalize(Collider[] ovenColliers, Collider objCollider)
		{
			ovenColliders = ovenColliers;
			// A single collider is wrapped in a one-element array so both overloads share the same
			// restore loop.
			objectColliders = new Collider[1]
			{
				objCollider
			};
		}
		public void Initalize(Collider[] ovenColliers, Collider[] objColliders)
		{
			ovenColliders = ovenColliers;
			objectColliders = objColliders;
		}
		private void OnCollisionEnter(Collision collision)
		{
			if (ovenColliders == null)
			{
				Debug.LogError("OvenEjectReset wasn't initalized!", gameObject);
			}
			for (int i = 0; i < ovenColliders.Length; i++)
			{
				for (int j = 0; j < objectColliders.Length; j++)
				{
					Physics.IgnoreCollision(ovenColliders[i], objectColliders[j], false);
				}
			}
			gameObject.layer = LayerMask.NameToLayer("HeldObject");
			// Only this component is removed, not the object.
			Object.Destroy(this);
		}
	}
}
