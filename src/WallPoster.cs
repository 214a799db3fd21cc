/*
 * A poster that, when clicked, tears down and reveals a key. Clicks are allowed only while the
 * player's hands are empty.
 */
using UnityEngine;

public class WallPoster : Resettable
{
    public ClickableObject clickableObject;

    public bool tornDown = false;
    public System.Action OnTearDownEvent;

    public FMODUnity.EventReference tearPosterSfx;

    public GameObject firstPoster;
    public GameObject secondPoster;
    public GameObject tornPoster;

    public HoldableObject key;
    public GameObject keyTape;

    public override bool Initialize()
    {
        if(base.Initialize() == false)
        {
            return false;
        }

        this.clickableObject.OnClickUpEvent += this.TearDown;

        return true;
    }

    /// <summary>
    /// Each enable shows the second poster and hides the first.
    /// </summary>
    void OnEnable()
    {
        this.firstPoster.gameObject.SetActive(false);
        this.secondPoster.gameObject.SetActive(true);
    }

    public override void OnHeldItemChanged(HoldableObject item)
    {
        if(item == null)
		{
			this.clickableObject.SetClickable(true);
			return;
		}

		this.clickableObject.SetClickable(false);
	}

	/// <summary>
	/// Flags and announces the tear, hides the poster object and swaps in the torn version, then
	/// reveals the key. The first pickup of the key hides keyTape.
	/// </summary>
	void TearDown(GameObject go)
	{
        this.tornDown = true;
        this.OnTearDownEvent?.Invoke();
		this.gameObject.SetActive(false);

        this.secondPoster.gameObject.SetActive(false);
		this.tornPoster.gameObject.SetActive(true);
        
        this.key.gameObject.SetActive(true);
        this.key.onPickUpOneShot += () =>
        {
            this.keyTape.SetActive(false);
        };

		AudioManager.PlaySFX(this.tearPosterSfx, null, this.transform);
	}

    
}
