using UnityEngine;

public class CallingAtParkBench : MonoBehaviour
{
    [SerializeField] private int noOfCardsRevealed;
    [SerializeField] private Camera playerCamera;
    /// <summary>
    /// Runs only from Update on a T press, and then only if the left mouse button also goes down in
    /// that same frame.
    /// </summary>
    void HandleCameraRay()
    {
        /// <summary>
        /// Method handles killing the bench card which the player has clicked on
        /// </summary>
        ///
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = playerCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit benchCard;
                Physics.Raycast(ray, out benchCard);
                Rigidbody benchPiece = benchCard.rigidbody;
                if (benchPiece != null)
                {
                    benchPiece.AddForce(Vector3.forward * 100);
                    benchPiece.angularVelocity = new Vector3(-10, -1000, 0);
                }
        }
    }
    
    void Update()
    {
        /// <summary>
        /// Method handles behavioral checks for during each animation frame
        /// </summary>
        /// 

        if (Input.GetKeyDown("t"))
        {
            HandleCameraRay();
        }

        // Q logs the serialized reveal count as set in the Inspector.
        if (Input.GetKeyDown("q"))
        {
            Debug.Log("The no of cards revealed are " + noOfCardsRevealed);
        }
    }
}
