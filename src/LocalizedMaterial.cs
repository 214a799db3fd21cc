/*
 * Serializable entry that pairs a target material with one texture per supported language, plus a
 * secondary-map flag. GetLocalizedMaterials matches renderer slots against TargetMaterial.
 */
using I2.Loc;
using UnityEngine;

[System.Serializable]
public class LocalizedMaterial
{
	public string Name;
	public Material TargetMaterial;
	public bool UseSecondaryMap;
	public Texture EnglishTex;
	public Texture PorBrazTex;
	public Texture PolishTex;
	public Texture JapaneseTex;
	public Texture KoreanTex;
	public Texture ChineseTex;
	public Texture FrenchTex;
	public Texture ItalianTex;
	public Texture SpanishTex;
	public Texture GermanTex;
	public Texture RussianTex;
	public Texture ChineseTradTex;
	public Texture TurkishTex;
}
