namespace TalmeRa.Dorvodor.FirstGame
{
    /// <summary>
    /// Save keys with their default values. The key strings are what goes into the save data, so
    /// renaming one loses existing progress for it.
    /// </summary>
    public class SaveVariables
    {
        // EPISODE ONE VARIABLES //
        
        // Potted_Plant
        public static SaveDataVariable PlantUsed = new SaveDataVariable("PlantUsed", false);

        // Doll_Face
        public static SaveDataVariable DollHasHead = new SaveDataVariable("DollHasHead", true);

        // Rat_Scurry
        public static SaveDataVariable RatIsDead = new SaveDataVariable("RatIsDead", false);

        // Cipher_Puzzle
        public static SaveDataVariable UnlockedPause = new SaveDataVariable("UnlockedPause", true);

        // Say_Sam_Special_Tape
        // Say_Sam_Plate
        public static SaveDataVariable UnlockedCipher = new SaveDataVariable("UnlockedCipher", false);
        public static SaveDataVariable BlabbotTurnedOn = new SaveDataVariable("BlabbotTurnedOn", false);

        // SECRET TAPE
        // This value controls whether the player has a secret tape (Once the player has obtained
        // their first secret tape, this value will be set to one, then when obtaining their second
        // it will be set to 2)
        public static SaveDataVariable SecretTapesUnlocked = new SaveDataVariable("SecretTapesUnlocked", 0);

        // These variables determine which puzzle the player got the secret tape on
        // If secret tape 1 is Oven tape, secret tape 2 is Say Nobody tape
        // OvenSecretTapeIndex will be 0
        // PianoSecretTapeIndex will be -1
        // DollSecretTapeIndex will be -1
        // SayNobodySecretTapeIndex will be 1
        // SaySamSecretTapeIndex will be -1
        public static SaveDataVariable OvenSecretTapeIndex = new SaveDataVariable("OvenSecretTapeIndex", -1);
        public static SaveDataVariable PianoSecretTapeIndex = new SaveDataVariable("PianoSecretTapeIndex", -1);
        public static SaveDataVariable DollSecretTapeIndex = new SaveDataVariable("DollSecretTapeIndex", -1);
        public static SaveDataVariable SayNobodySecretTapeIndex = new SaveDataVariable("SayNobodySecretTapeIndex", -1);
        public static SaveDataVariable SaySamSecretTapeIndex = new SaveDataVariable("SaySamSecretTapeIndex", -1);
        
        // These values controls whether the player has already seen a specific ending
        public static SaveDataVariable MonsterEndingObtained = new SaveDataVariable("MonsterEndingObtained", false);
        public static SaveDataVariable EmptyEndingObtained = new SaveDataVariable("EmptyEndingObtained", false);
        public static SaveDataVariable TrappedEndingObtained = new SaveDataVariable("TrappedEndingObtained", false);
        public static SaveDataVariable SunEndingObtained = new SaveDataVariable("SunEndingObtained", false);
        public static SaveDataVariable TrueEndingObtained = new SaveDataVariable("TrueEndingObtained", false);
        
    }
}
