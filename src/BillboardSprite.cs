using UnityEngine;

public class BillboardSprite : MonoBehaviour {
    Transform cameraTransform;

    // Use this for initialization
    void Start() {
        cameraTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update() {
        // After LookAt the sprite's forward axis points at the camera.
        transform.LookAt(cameraTransform);
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
    }
}
