/*
 * Serializable data pairing a Key sequence with a HoldableObject and flag.
 */
using System;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	[Serializable]
	public class PianoCode
	{
		public Key[] Code;
		public HoldableObject CodeCorrectHoldable;
		public bool UseSecretItemSpot;
	}
}
