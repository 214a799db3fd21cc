/*
 * Defines the musical keys and a serializable Music holder whose single key is stored through its
 * serialized backing field.
 */
using System;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    public enum Key
    {
        A,
        AFlat,
        B,
        BFlat,
        C,
        D,
        DFlat,
        E,
        EFlat,
        F,
        G,
        GFlat
    }
    [Serializable]
    public class
    Music {
        [field:SerializeField] public Key clefKey { get; set; }
    }
}
