/*
 * Runs a terrarium whose lid can be opened and which holds a train piece the player takes by
 * clicking. TrySetClickable recomputes clickability from three conditions: the lid is open, the
 * piece is still inside, and the player's hands are empty. The terrarium calls it again whenever
 * one of those may change. Initialize subscribes the click and respawn handlers, so those events
 * are ignored until it has run.
 */
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;

public class Terrarium : Resettable
{
    private static Terrarium _instance;
    public static Terrarium Instance
    {
        get
        {
            // Found by a scene search on first access, then cached.
            if (_instance == null)
                _instance = FindObjectOfType<Terrarium>();

            return _instance;
        }
    }

    public ClickableObject clickable;
    
    public HoldableObject trainPiece;
    public GameObject lid, frog;

    public Transform openLidPosition;

    bool isOpen = false;
    bool hasTrainPiece = true;

    public override bool Initialize()
    {
        // If the base class refuses, no handlers are subscribed and failure is reported.
        if (!base.Initialize())
            return false;

        trainPiece.onRespawn += RespawnTrainPiece;
        clickable.OnClickUpEvent += OnClick;
        
        TrySetClickable();

        return true;
    }

    private void RespawnTrainPiece()
    {
        // A respawned piece returns with physics off and counts as inside again.
        trainPiece.TogglePhysics(false);
        hasTrainPiece = true;

        TrySetClickable();
    }

    private void OnClick(GameObject go)
    {
        Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(trainPiece, false);
        // The piece now counts as gone, so the terrarium stays unclickable after the player's
        // hands empty again.
        hasTrainPiece = false;
    }

    private void TrySetClickable()
    {
        HoldableObject currentHeldItem = Singleton<PlayerInputController>.Instance.HeldObject;
        clickable.SetClickable(currentHeldItem == null && hasTrainPiece && isOpen, false);
    }

    /// <summary>
    /// Pass false to apply the open state without writing the saved flag. The lid snaps to
    /// openLidPosition and the frog is hidden.
    /// </summary>
    public void Open(bool updateSave = true)
    {
        isOpen = true;
        TrySetClickable();
        
        lid.transform.position = openLidPosition.position;
        lid.transform.rotation = openLidPosition.rotation;

        if(updateSave)
            Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.TerrariumOpened, true);

        frog.SetActive(false);
    }

    public override void OnHeldItemChanged(HoldableObject item)
    {
        TrySetClickable();
    }
}
