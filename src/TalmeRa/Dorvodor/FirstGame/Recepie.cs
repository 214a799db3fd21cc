/*
 * Serializable data for one recipe: time and temperature values, the required ingredients, the
 * object it yields and its bake sound.
 */
using System;
using FMODUnity;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    [Serializable]
    public class Recepie
    {
        public int Time, Temprature;
        public PieIngredient[] Ingredients;
        public HoldableObject RecepieSuccessObj;
        public EventReference RecepieBakeFmodEvent;
    }
}
