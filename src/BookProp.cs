/*
 * Holdable book. On wake it puts its cover, normal and vandalism textures on its renderer's
 * material. A click records a pickup in the save data unless the book is a barcode, and click and
 * drop play the optional open and close animations.
 */
using UnityEngine;
using FMODUnity;

public class BookProp : HoldableObject {
    [Header("Book")]
    public BookInfo info;

    public bool isBarcode;

    public SkinnedMeshRenderer meshRenderer;

    public Texture coverTexture;
    public Texture coverNormalTexture;

    public Texture vandalismTexture;

    public AnimationClip openAnim;
    public AnimationClip closeAnim;

    private void Awake() {
        if (meshRenderer != null) {
            if (coverTexture != null) {
                meshRenderer.material.SetTexture("_MainTex", coverTexture);
            }
            if (coverNormalTexture != null) {
                meshRenderer.material.SetTexture("_BumpMap", coverNormalTexture);
            }
            // Unlike the two cover textures, this one is always assigned, so an empty field is
            // also written to the detail slot.
            meshRenderer.material.SetTexture("_DetailAlbedoMap", vandalismTexture);
        }
    }

    public override void Event_OnClick(GameObject clickedObject) {
        base.Event_OnClick(clickedObject);

        if (!isBarcode) {
            // The pickup is recorded under the asset's object name, not its title.
            SaveManager.Instance.Data.PickUpBook(info.name);
        }
        if (openAnim != null) {
            AnimationManager.Instance.PlayAnimation(openAnim, null, gameObject);
        }
    }

    public override void Event_OnDrop() {
        base.Event_OnDrop();
        if (closeAnim != null) {
            AnimationManager.Instance.PlayAnimation(closeAnim, null, gameObject);
        }
    }
}
