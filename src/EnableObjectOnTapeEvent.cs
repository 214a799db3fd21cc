/*
 * Hides its object at Start and shows it when EventTrigger fires, unless CancelTrigger fired
 * earlier; cancelling is permanent, so later triggers do nothing.
 */
using UnityEngine;

public class EnableObjectOnTapeEvent : MonoBehaviour
{
    public TapeEvent EventTrigger;
    
    [Tooltip("If this event fires first it'll prevent the object from enabling")]
    public TapeEvent CancelTrigger;
    
    private bool canceled;

    private void Start()
    {
        if(EventTrigger == null)
        {
            Debug.LogError("No event trigger specified to enable " + gameObject + " on!", gameObject);
        }
        else
        {
            EventTrigger.AddListener(EnableObjects);
        }

        if(CancelTrigger != null)
        {
            CancelTrigger.AddListener(CancelEnable);
        }

        // Listeners are added before hiding; with no EventTrigger the object stays hidden.
        gameObject.SetActive(false);
    }

    private void CancelEnable()
    {
        canceled = true;
    }
    
    private void EnableObjects()
    {
        if (!canceled)
        {
            gameObject.SetActive(true);
        }
    }
}
