/*
 * Shows the soul fragment and starts its SoulFloat animation when an object named Soul Trigger
 * enters this trigger.
 */
using UnityEngine;

public class TriggerSoul : MonoBehaviour
{
    Animator ac_SoulFragment;
    public Collider soulCollider;
    public GameObject soulFragment;
    void Start()
    {
        this.ac_SoulFragment = soulFragment.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Matches the entering object by GameObject name only.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.name == "Soul Trigger")
        {
            Debug.Log("Soul");
            this.soulFragment.SetActive(true);
            this.ac_SoulFragment.SetTrigger("SoulFloat");
        }
    }
}
