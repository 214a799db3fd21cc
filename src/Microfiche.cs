using UnityEngine;

/// <summary>
/// Microfiche sheet whose mesh shows its sprite; assigning sprite refreshes the material.
/// </summary>
public class Microfiche : HoldableObject
{
    public Sprite readerSprite;

    [Header("Microfiche")]
    public Sprite _sprite;
    public Sprite sprite
    {
        get
        {
            return _sprite;
        }
        set
        {
            _sprite = value;

            UpdateMaterial();
        }
    }

    public MeshRenderer meshRenderer;

    void Awake()
    {
        UpdateMaterial();
    }

    // The texture last copied out of an atlas for this sheet.
    Texture2D copiedTexture;

    public void UpdateMaterial()
    {
        // A copy made for the sprite before is this sheet's own, so it goes with the change.
        if (copiedTexture != null)
        {
            Destroy(copiedTexture);
        }

        if (sprite == null)
        {
            // Using material creates a per-renderer instance, so sheets do not share textures.
            meshRenderer.material.mainTexture = null;
            return;
        }

        meshRenderer.material.mainTexture = TextureFromSprite(sprite);
    }

    public Texture2D TextureFromSprite(Sprite sprite)
    {
        // An atlas sprite is copied into a new texture of its own rect. The texture must be
        // readable, and every call allocates a new texture, kept to be destroyed on the next change.
        if (sprite.rect.width != sprite.texture.width || sprite.rect.height != sprite.texture.height)
        {
            Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x,
                                                         (int)sprite.textureRect.y,
                                                         (int)sprite.textureRect.width,
                                                         (int)sprite.textureRect.height);
            newText.SetPixels(newColors);
            newText.Apply();
            copiedTexture = newText;
            return newText;
        }
        else
            return sprite.texture;
    }
}
