/*
 * Places the hammer at its spawn point and makes that its respawn point when the save data says
 * the player has it; otherwise it only turns its physics off.
 */
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;

public class Hammer : HoldableObject
{
    public Transform spawnPosition;

    public void Setup()
    {
        if (Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.HasHammer) )
        {
            // The override makes later respawns use spawnPosition instead of the default.
            SetOverrideRespawnPosition(spawnPosition, spawnPosition.position, spawnPosition.rotation, true);

            transform.position = spawnPosition.position;
            transform.rotation = spawnPosition.rotation;

            gameObject.SetActive(true);
        }
        else
        {
            TogglePhysics(false, true);
        }
    }
}
