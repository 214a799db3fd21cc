using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attached to individual MeshRenderers to give them the ability to switch between localized materials recorded in the DorvodorLocalization scriptable object. Each LocalizedMaterial instance corresponds to a single localized version for a single material of a MeshRenderer.
/// </summary>

[RequireComponent(typeof(MeshRenderer))]
public class MaterialLocalizer : MonoBehaviour
{
    private MeshRenderer _meshRenderer;
    private Dictionary<int, LocalizedMaterial> localizedMaterials;
	public bool disable;

    public MeshRenderer meshRenderer { get { return AssignMeshRenderer(); } set { _meshRenderer = value; } }
    private void Awake() 
    {
		// With disable set, the component removes itself before loading anything, and no texture
		// is ever changed.
		if(disable) { Destroy(this); return; }
        AssignMeshRenderer();
       AssignLocalizedMaterials();
       UpdateLocalization();
    }

	private void OnEnable() 
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable stops a disabled or destroyed
		// object from receiving language changes.
		ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged += UpdateLocalization;
	}

	private void OnDisable() 
	{
		ScriptableObjectSingleton<DorvodorLocalization>.Instance.Event_OnLanguageChanged -= UpdateLocalization;
	}

    /// <summary>
    /// Assign this instance's MeshRenderer component to its field variable.
    /// </summary>
    private MeshRenderer AssignMeshRenderer()
    {
        if(_meshRenderer == null)
        {
            _meshRenderer = GetComponent<MeshRenderer>();
        }
        return _meshRenderer;
    }

    /// <summary>
    /// Looks into the DorvodorLocalization scriptable object, locates all of the LocalizedMaterial dictionaries that have the same name as an attatched MeshRendfer's materials, and stores them within the localizeMaterials field. This method is called by the MeshRenderers's MaterialLocalizer instance within its Awake() function.
    /// </summary>
    private void AssignLocalizedMaterials()
    {
        localizedMaterials = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetLocalizedMaterials(meshRenderer);
    }

    /// <summary>
    /// Sets the material on this instance's MeshRenderer, and updates the localization references for the corresponding LocalizedMaterial dictionary.
    /// </summary>
    public void SetMaterial(Material material, bool createNewInstance = true)
    {
       // Instantiating by default keeps the texture swaps below from changing a material asset
       // that other renderers share.
       if(createNewInstance) { material = Instantiate(material); }
       Material[] materials = meshRenderer.materials;
       // Only the first material slot is replaced; the others stay as they were.
       materials[0] = material;
       meshRenderer.materials = materials;
       // The new material may carry a different name, so the lookup is rebuilt before the textures
       // are applied.
       AssignLocalizedMaterials();
       UpdateLocalization();
    }

    /// <summary>
    /// Alters the texture referenced by any shader parameters that may exist in the MeshRenderer components materials to point towards the correct locale. The data used in this function is stored within the DorvodorLocalization's localizedMaterial dictionary.
    /// </summary>
    public void UpdateLocalization()
    {
		int languageIndex = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetCurrentLanguageIndex();
        // UpdateLocalization can be reached through the language event or a public call before
        // Awake has filled the dictionary.
        if(localizedMaterials == null) { AssignLocalizedMaterials(); }
        foreach(int index in localizedMaterials.Keys)
        {
            // The array order is the language index order: GetCurrentLanguageIndex must return 0
            // to 12 in this same sequence, or the wrong texture is picked or the lookup throws.
            Texture[] texturesFromIndex = new Texture[13]{localizedMaterials[index].EnglishTex, localizedMaterials[index].PorBrazTex, localizedMaterials[index].PolishTex, localizedMaterials[index].JapaneseTex, localizedMaterials[index].KoreanTex, localizedMaterials[index].ChineseTex, localizedMaterials[index].FrenchTex, localizedMaterials[index].ItalianTex,
                                               localizedMaterials[index].SpanishTex, localizedMaterials[index].GermanTex, localizedMaterials[index].RussianTex, localizedMaterials[index].ChineseTradTex, localizedMaterials[index].TurkishTex};

            if(localizedMaterials[index].UseSecondaryMap)
            {
                // meshRenderer.materials hands back this renderer's own material instances, so the
                // texture change touches only this object and not the shared asset.
                meshRenderer.materials[index].SetTexture("_DetailAlbedoMap", texturesFromIndex[languageIndex]); //worth noting that this assumes we are editing the detail mask for standard shaders.
            }
            else
            {
                meshRenderer.materials[index].SetTexture("_MainTex", texturesFromIndex[languageIndex]); 
            }
            
        }
    }
}
