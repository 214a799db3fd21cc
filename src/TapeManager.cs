/*
 * Keeps track of which secret tapes the save has unlocked and turns them on at load. It hands out
 * each named secret tape the first time it is requested, queues scene replacements on the current
 * tape when episode 1 is set up, and moves tapes to the continue spot. Secret tapes are given out
 * in unlock order. Each Get...SecretTape call takes the SecretTapes slot at the saved unlock
 * count, stores that slot under its own save variable, raises the count and saves. Start reads
 * those variables back, so each named field points at the same tape across sessions.
 */
using TalmeRa.Dorvodor.SecondGame;
using System.Collections.Generic;
using UnityEngine;

public class TapeManager : Singleton<TapeManager>
{
    [Header("Setup")]
    // The first tape inserted into the VHS at the start of the game
    public GameObject StartTape;
    public Transform ContinueTapeTransform;

    [Header("Episode 1")]
    public TapeEvent SetupEpisode1TapeEvent;
    public List<ReplacementSceneInfo> Episode1ReplacementScenes;
    public List<ReplacementSceneInfo> suggestPiggyReplacementScenes = new List<ReplacementSceneInfo>();
    public List<ReplacementSceneInfo> suggestTrainReplacementScenes = new List<ReplacementSceneInfo>();

    [Header("Secret Tapes")]
    public Transform deskSecretTapePosition;
    // Secret tapes in the order they are unlocked
    public HoldableObject[] SecretTapes;

    // List of tapes that are considered mixtapes
    public HoldableObject[] Mixtapes;

    [HideInInspector]
    public HoldableObject patienceSecretTape;
    [HideInInspector]
    public HoldableObject databaseSecretTape;
    [HideInInspector]
    public HoldableObject blockSecretTape;
    [HideInInspector]
    public HoldableObject trainSecretTape;
    [HideInInspector]
    public HoldableObject cassetteSecretTape;

    private void Awake()
    {
        InstanceAlreadyExists(true);
    }

    private void Start()
    {
        // Only logs the mismatch. The loop below still stops at the end of the array.
        if (SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked) > SecretTapes.Length)
        {
            Debug.LogError("More secret tapes found than there are secret tapes! This shouldn't be possible! Unless... SecretTapes: " +
                SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked), gameObject);
        }

        // With a saved count of 3, SecretTapes[0], [1] and [2] are activated.
        for (int i = 0; i < SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked); i++)
        {
            if (i >= SecretTapes.Length)
            {
                break;
            }

            SecretTapes[i].gameObject.SetActive(true);
        }

        // A negative saved index means no slot has been assigned to this tape yet, so the field
        // stays null and its Get method will claim a new slot.
        int tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.PatienceSecretTapeIndex);
        if (tapeIndex >= 0)
        {
            patienceSecretTape = SecretTapes[tapeIndex];
        }

        tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.DatabaseSecretTapeIndex);
        if (tapeIndex >= 0)
        {
            databaseSecretTape = SecretTapes[tapeIndex];
        }
        tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.BlockSecretTapeIndex);
        if (tapeIndex >= 0)
        {
            blockSecretTape = SecretTapes[tapeIndex];
        }
        tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.TrainSecretTapeIndex);
        if (tapeIndex >= 0)
        {
            trainSecretTape = SecretTapes[tapeIndex];
        }
        tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.CassetteSecretTapeIndex);
        if (tapeIndex >= 0)
        {
            cassetteSecretTape = SecretTapes[tapeIndex];
        }

        // SetupEpisode1 then runs each time this tape event is raised.
        SetupEpisode1TapeEvent.AddListener(SetupEpisode1);

        Debug.Log(SaveManager.Instance.Data.GetBool(SaveVariables.BadEndingObtained));
        Debug.Log(patienceSecretTape == null);
        // A save that has the bad ending but no patience tape unlocks that tape now (with its
        // achievement) and places it at the desk position. Because the field is null here, this
        // call claims the next free SecretTapes slot.
        if (SaveManager.Instance.Data.GetBool(SaveVariables.BadEndingObtained) && patienceSecretTape == null)
        {
            patienceSecretTape = GetPatienceSecretTape(true);
            patienceSecretTape.transform.position = deskSecretTapePosition.position;
            patienceSecretTape.transform.rotation = deskSecretTapePosition.rotation;
        }
    }


    /// <summary>
    /// Queues replacement scenes on TV.Instance.CurrentTape, so a tape must already be loaded in
    /// the TV when the event fires.
    /// </summary>
    private void SetupEpisode1()
    {
        Debug.Log("Obtained Toy Ending: " + SaveManager.Instance.Data.GetBool(SaveVariables.ToyEndingObtained));
        // The toy-ending replacements are added on their own, whatever the piggy and train flags
        // are.
        if (SaveManager.Instance.Data.GetBool(SaveVariables.ToyEndingObtained))
        {
            for (int i = 0; i < Episode1ReplacementScenes.Count; i++)
            {
                TV.Instance.CurrentTape.AddReplacementScene(Episode1ReplacementScenes[i].originalScene, Episode1ReplacementScenes[i].replacementScene);
            }
        }

        Debug.Log("Completed Piggy: " + SaveManager.Instance.Data.GetBool(SaveVariables.CompletedPiggyBank));
        Debug.Log("Completed Train Set: " + SaveManager.Instance.Data.GetBool(SaveVariables.CompletedTrainSet));

        // The piggy bank check wins: if both puzzles are complete, only the train suggestions are
        // added. If only the train set is complete, the piggy suggestions are added. If neither is
        // complete, nothing is added.
        if (SaveManager.Instance.Data.GetBool(SaveVariables.CompletedPiggyBank))
        {
            for (int i = 0; i < suggestTrainReplacementScenes.Count; i++)
            {
                TV.Instance.CurrentTape.AddReplacementScene(suggestTrainReplacementScenes[i].originalScene, suggestTrainReplacementScenes[i].replacementScene);
            }
        }
        else if (SaveManager.Instance.Data.GetBool(SaveVariables.CompletedTrainSet))
        {
            for (int i = 0; i < suggestPiggyReplacementScenes.Count; i++)
            {
                TV.Instance.CurrentTape.AddReplacementScene(suggestPiggyReplacementScenes[i].originalScene, suggestPiggyReplacementScenes[i].replacementScene);
            }
        }


    }


    /// <summary>
    /// Linear search comparing against each entry. An empty Mixtapes array returns false.
    /// </summary>
    public bool IsHoldableMixtape(HoldableObject holdable)
    {
        for (int i = 0; i < Mixtapes.Length; i++)
        {
            if (holdable == Mixtapes[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same linear search over SecretTapes, whether or not the tape is unlocked yet.
    /// </summary>
    public bool IsHoldableSecretTape(HoldableObject holdable)
    {
        for (int i = 0; i < SecretTapes.Length; i++)
        {
            if (holdable == SecretTapes[i])
            {
                return true;
            }
        }
        return false;
    }

    public void SetLastWatchedTape(HoldableObject tapeHoldable)
    {
        // Same override as SetContinueTape, but with the last flag false, and without respawning
        // or activating the tape.
        tapeHoldable.SetOverrideRespawnPosition(ContinueTapeTransform, ContinueTapeTransform.position, ContinueTapeTransform.rotation, false);
    }

    /// <summary>
    /// Replaces the start tape with the given tape at ContinueTapeTransform.
    /// </summary>
    public void SetContinueTape(HoldableObject tapeHoldable)
    {
        Debug.Log("Set continue tape: " + tapeHoldable.gameObject.name, tapeHoldable.gameObject);
        StartTape.SetActive(false);
        // The override is set before Respawn so that the respawn that follows uses
        // ContinueTapeTransform.
        tapeHoldable.SetOverrideRespawnPosition(ContinueTapeTransform, ContinueTapeTransform.position, ContinueTapeTransform.rotation, true);

        tapeHoldable.Respawn();

        tapeHoldable.TogglePhysics(true, true);
        tapeHoldable.gameObject.SetActive(true);
    }

    /// <summary>
    /// The achievement, the unlock count change and the save happen only on the first call. Later
    /// calls return the cached tape, whatever unlockAchievement is.
    /// </summary>
    public HoldableObject GetPatienceSecretTape(bool unlockAchievement = true)
    {
        if (patienceSecretTape == null)
        {
            if (unlockAchievement && DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("PATIENCE_SECRET_ACHIEVEMENT_1_15");
            }

            // Example: with the count at 2, this tape becomes SecretTapes[2],
            // PatienceSecretTapeIndex is saved as 2, and the count becomes 3.
            int tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked);
            SaveManager.Instance.Data.SetVariable(SaveVariables.SecretTapesUnlocked, tapeIndex + 1);
            SaveManager.Instance.Data.SetVariable(SaveVariables.PatienceSecretTapeIndex, tapeIndex);
            // The count and this tape's index are saved together, so a reload maps the same slot
            // back in Start.
            SaveManager.Instance.Save();

            patienceSecretTape = SecretTapes[tapeIndex];
            patienceSecretTape.gameObject.SetActive(true);
        }

        return patienceSecretTape;
    }

    /// <summary>
    /// Same claim-next-slot flow as GetPatienceSecretTape, stored under DatabaseSecretTapeIndex.
    /// </summary>
    public HoldableObject GetDatabaseSecretTape(bool unlockAchievement = true)
    {
        if (databaseSecretTape == null)
        {
            if (unlockAchievement && DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("DATABASE_SECRET_ACHIEVEMENT_1_14");
            }

            int tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked);
            SaveManager.Instance.Data.SetVariable(SaveVariables.SecretTapesUnlocked, tapeIndex + 1);
            SaveManager.Instance.Data.SetVariable(SaveVariables.DatabaseSecretTapeIndex, tapeIndex);
            SaveManager.Instance.Save();

            databaseSecretTape = SecretTapes[tapeIndex];
            databaseSecretTape.gameObject.SetActive(true);
        }

        return databaseSecretTape;
    }

    /// <summary>
    /// Same claim-next-slot flow, stored under BlockSecretTapeIndex.
    /// </summary>
    public HoldableObject GetBlockSecretTape(bool unlockAchievement = true)
    {
        if (blockSecretTape == null)
        {
            if (unlockAchievement && DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("WOODBLOCK_SECRET_ACHIEVEMENT_1_17");
            }

            int tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked);
            SaveManager.Instance.Data.SetVariable(SaveVariables.SecretTapesUnlocked, tapeIndex + 1);
            SaveManager.Instance.Data.SetVariable(SaveVariables.BlockSecretTapeIndex, tapeIndex);
            SaveManager.Instance.Save();

            blockSecretTape = SecretTapes[tapeIndex];
            blockSecretTape.gameObject.SetActive(true);
        }

        return blockSecretTape;
    }

    /// <summary>
    /// Same claim-next-slot flow, stored under TrainSecretTapeIndex.
    /// </summary>
    public HoldableObject GetTrainSecretTape(bool unlockAchievement = true)
    {
        if (trainSecretTape == null)
        {
            if (unlockAchievement && DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement("TRAIN_SECRET_ACHIEVEMENT_1_16");
            }

            int tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked);
            SaveManager.Instance.Data.SetVariable(SaveVariables.SecretTapesUnlocked, tapeIndex + 1);
            SaveManager.Instance.Data.SetVariable(SaveVariables.TrainSecretTapeIndex, tapeIndex);
            SaveManager.Instance.Save();

            trainSecretTape = SecretTapes[tapeIndex];
            trainSecretTape.gameObject.SetActive(true);
        }

        return trainSecretTape;
    }

    /// <summary>
    /// Same claim-next-slot flow, but no achievement is unlocked.
    /// </summary>
    public HoldableObject GetCassetteSecretTape()
    {
        Debug.Log(cassetteSecretTape);
        if (cassetteSecretTape == null)
        {
            int tapeIndex = SaveManager.Instance.Data.GetInt(SaveVariables.SecretTapesUnlocked);
            SaveManager.Instance.Data.SetVariable(SaveVariables.SecretTapesUnlocked, tapeIndex + 1);
            SaveManager.Instance.Data.SetVariable(SaveVariables.CassetteSecretTapeIndex, tapeIndex);
            SaveManager.Instance.Save();

            cassetteSecretTape = SecretTapes[tapeIndex];
            cassetteSecretTape.gameObject.SetActive(true);
        }

        return cassetteSecretTape;
    }
}
