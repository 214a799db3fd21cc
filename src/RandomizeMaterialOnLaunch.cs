/*
 * Picks one material from RandomMaterials for this object's mesh and stores the chosen index in
 * PlayerPrefs under PlayerPrefVarName, so later loads reuse the same choice instead of rolling
 * again.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class RandomizeMaterialOnLaunch : MonoBehaviour
{
    public Material[] RandomMaterials;
    public string PlayerPrefVarName = "SiblingPicture";

    private MeshRenderer meshRend;

    private void Awake()
    {
        meshRend = GetComponent<MeshRenderer>();

        if (PlayerPrefVarName != gameObject.name)
            Debug.LogError("Randomize Material component on " + gameObject.name +
                           " has a different player pref var name than the object! This will make it load the incorrect texture!",
                           gameObject);

        int pickRand = PlayerPrefs.GetInt(PlayerPrefVarName, -1);

        // -1 means nothing is stored yet; the integer Random.Range excludes its upper bound, so 4
        // materials give an index from 0 to 3.
        if (pickRand == -1)
        {
            pickRand = Random.Range(0, RandomMaterials.Length);
            PlayerPrefs.SetInt(PlayerPrefVarName, pickRand);
        }

        meshRend.sharedMaterial = RandomMaterials[pickRand];
    }
}
