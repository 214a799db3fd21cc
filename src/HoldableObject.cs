/*
 * Makes an object something the player can pick up. Initialize puts it on the HeldObject layer,
 * sets continuous collision and subscribes to its clickable. Start subscribes to the player
 * controller, so the object is clickable only while canPickUp is set and the changed held item or
 * interactable is null. A valid click hands the object to PlayerInputController. Collisions play a
 * velocity-scaled sound, and Disappear swaps in a static material before deactivating the object.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HoldableObject : Resettable {
    /// <summary>
    /// The getter fetches components on first use and fetches again whenever the cached value is
    /// null.
    /// </summary>
    public Collider[] HeldObjColliders {
        get {
            if (_colliders == null) {
                _colliders = GetComponents<Collider>();
            }
            return _colliders;
        }
        private set {
            _colliders = value;
        }
    }
    public Rigidbody HeldObjRigidbody {
        get {
            if (_rigidbody == null) {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
        private set {
            _rigidbody = value;
        }
    }
    public ClickableObject Clickable {
        get {
            if (_clickable == null) {
                _clickable = GetComponent<ClickableObject>();
            }
            return _clickable;
        }
        private set {
            _clickable = value;
        }
    }

    public bool canPickUp = true;
    public bool canDrop = true;

    private Collider[] _colliders;
    /// <summary>
    /// Public and serialized, so a rigidbody assigned in the inspector is used without a lookup.
    /// </summary>
    public Rigidbody _rigidbody;
    public ClickableObject _clickable;

    public Vector3 HoldPosition;
    public Vector3 HoldRotation;

    public bool RandomThrowRotation;
    public Vector3 ThrowRotation;
    public Vector3 ThrowPosOffset;
    public Vector3 AdditionalThrowForce;

    /// <summary>
    /// The sound effect to play when the object collides (used to reduce the number of seperate fmod instruments).
    /// </summary>
    public EventReference PhysSoundFmodEvent;
    /// <summary>
    /// The sound effect to play when the object picked up.
    /// </summary>
    public EventReference HoldSoundFmodEvent;
    /// <summary>
    /// The sound effect to play when the object is dropped.
    /// </summary>
    public EventReference DropSoundFmodEvent;

    public Action onUse;
    public bool holdRelease = false;

    public override bool Initialize() {
        if (!base.Initialize()) {
            return false;
        }

        if (PhysSoundFmodEvent.IsNull) {
            Debug.LogWarning("No phys sound set on holdable obj " + gameObject.name, gameObject);
        }

        gameObject.layer = LayerMask.NameToLayer("HeldObject");
        if (HeldObjRigidbody == null) {
            Debug.LogError("HoldableObject is missing rigidbody", gameObject);
            // Still reports success, but skips continuous collision and the click subscription, so
            // clicking will never pick the object up.
            return true;
        }

        HeldObjRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        // Assumes a ClickableObject is on the same GameObject. A missing one throws here.
        Clickable.OnClickUpEvent += Event_OnClick;

        return true;
    }

    public Action onPickUpOneShot;

    private void Start() {
        PlayerInputController.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;
        PlayerInputController.Instance.OnInteractableChanged += Event_OnInteractableChanged;
    }

    public virtual void Event_OnHeldItemChanged(HoldableObject heldItem) {
        if (Clickable == null) {
            Debug.LogError("Missing Clickable on HoldableObject: " + gameObject.name, this);
            return;
        }

        bool newState;
        // Each handler looks only at its own argument. Clickability can therefore turn on while
        // something is held, but Event_OnClick still refuses then.
        if (heldItem == null && canPickUp) {
            newState = true;
        }
        else {
            newState = false;
        }
        Clickable.SetClickable(newState);
    }

    public virtual void Event_OnInteractableChanged(InteractableObject interactable) {
        if (Clickable == null) {
            Debug.LogError("HoldableObject missing Clickable (" + gameObject.name + ")", gameObject);
            return;
        }

        bool newState;
        if (interactable == null && canPickUp) {
            newState = true;
        }
        else {
            newState = false;
        }
        Clickable.SetClickable(newState);
    }

    public virtual void Event_OnClick(GameObject clickedObject) {
        // The checks run in order: camera zooming, missing clickable, canPickUp, the clickable's
        // own state, hands already full. Any failure leaves the object where it is.
        if (PlayerCamera.Instance.CameraIsZooming) {
            Debug.Log("Cannot pick up item while zooming");
            return;
        }

        if (Clickable == null) {
            Debug.LogError("HoldableObject missing Clickable (" + gameObject.name + ")", gameObject);
            return;
        }

        if (!canPickUp) {
            return;
        }

        if (!Clickable.CanClick) {
            return;
        }

        if (PlayerInputController.Instance.HeldObject != null) {
            return;
        }

        PlayerInputController.Instance.PutHoldableObjectIntoPlayersHand(this);
    }

    public virtual void Event_OnDrop() {
    }

    public virtual void Use() {
        onUse?.Invoke();
    }

    public void TogglePhysics(bool enabled, bool toggleColliders = true) {
        if (HeldObjRigidbody == null) {
            HeldObjRigidbody = GetComponent<Rigidbody>();
        }

        // Disabling physics makes the body kinematic with no gravity, so it follows its parent's
        // transform.
        HeldObjRigidbody.isKinematic = !enabled;
        HeldObjRigidbody.useGravity = enabled;
        
        if (toggleColliders) {
            ToggleColliders(enabled);
        }
    }

    public void ToggleColliders(bool enabled) {
        if (HeldObjColliders == null) {
            HeldObjColliders = GetComponents<Collider>();
        }

        if (Clickable == null) {
            Clickable = GetComponent<ClickableObject>();
        }

        // The clickable's reference shares a reference with the main collider, and so changes to the
        // main collider's state are reflected to the ClickableObject's collider.
        Clickable.ToggleCollider(enabled);
    }

    public virtual void OnCollisionEnter(Collision collision) {
        if (!PhysSoundFmodEvent.IsNull) {
            // Impacts under 0.2 relative speed are silent. Louder ones scale the base volume by
            // speed over the threshold, clamped to 1. Example: threshold 4 and speed 2 give half
            // volume; speed 6 gives full volume.
            if (collision.relativeVelocity.magnitude > 0.2f) {
                float vol = AudioManager.Volume;
                vol *= Mathf.Clamp(collision.relativeVelocity.magnitude / Singleton<AudioManager>.Instance.impactMagnitudeThreshold, 0f, 1f);
                AudioManager.PlaySFX(PhysSoundFmodEvent, null, transform).setVolume(vol);
            }
        }
    }

    public void Disappear(float delay) {
        // Pickup is blocked at once, so the object cannot be grabbed during the delay.
        canPickUp = false;
        StartCoroutine(DisappearRoutine(delay));
    }

    private System.Collections.IEnumerator DisappearRoutine(float delay) {
        yield return new WaitForSeconds(delay);

        Dictionary<Renderer, Material[]> originalMaterials = new();
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++) {
            // The dictionary stores each renderer's materials and is used here to skip any
            // renderer seen twice.
            if (!originalMaterials.TryAdd(renderers[i], renderers[i].sharedMaterials)) {
                Debug.LogError("Duplicate renderer in reset trigger?! Renderer " + renderers[i].name + " is already in dictonary!");
                continue;
            }

            List<Material> newMats = new();
            // One static material per original slot keeps the material count unchanged.
            for (int r = 0; r < renderers[i].sharedMaterials.Length; r++) {
                newMats.Add(GameManager.Instance.staticMaterial);
            }
            renderers[i].sharedMaterials = newMats.ToArray();
        }

        // The static look is shown for half a second before the object is deactivated.
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
    }
}
