/*
 * A static registry of named save variables, each built with a key string and a default value.
 * Most of them are flags that start false: puzzle completion, held items, locks, opened or broken
 * objects and ending unlocks. A few use other types: `ScaredOfInput` starts as an empty string,
 * `SecretTapesUnlocked` is a counter starting at 0, and the five per-tape index variables start at
 * -1. `secretTapeCount` is a compile-time constant rather than a saved value.
 */
namespace TalmeRa.Dorvodor.SecondGame {
    public class SaveVariables {
        /// <summary>
        /// The first argument is the key text and the second sets the default value and its type.
        /// </summary>
        public static SaveDataVariable CompletedTrainSet = new SaveDataVariable("CompletedTrainSet", false);
        public static SaveDataVariable CompletedPiggyBank = new SaveDataVariable("CompletedPiggyBank", false);
        public static SaveDataVariable CompletedFrog = new SaveDataVariable("CompletedFrog", false);
        public static SaveDataVariable LastPuzzleWasPiggy = new SaveDataVariable("LastPuzzleWasPiggy", false);
        public static SaveDataVariable SolvedActivityBlock = new SaveDataVariable("SolvedActivityBlock", false);
        public static SaveDataVariable DisableWoolyTape = new SaveDataVariable("DisableWoolyTape", false);
        public static SaveDataVariable ReleaseWoolyTape = new SaveDataVariable("ReleaseWoolyTape", false);
        public static SaveDataVariable DisplayCaseBroken = new SaveDataVariable("DisplayCaseBroken", false);
        public static SaveDataVariable LockTrainSet = new SaveDataVariable("LockTrainSet", false);
        public static SaveDataVariable LockTrainSetForPlaythrough = new SaveDataVariable("LockTrainSetForPlaythrough", false);
        public static SaveDataVariable LockPiggyBank = new SaveDataVariable("LockPiggyBank", false);
        public static SaveDataVariable HasScalpel = new SaveDataVariable("HasScalpel", false);
        public static SaveDataVariable HasHammer = new SaveDataVariable("HasHammer", false);
        public static SaveDataVariable DoorOpened = new SaveDataVariable("DoorOpened", false);
        public static SaveDataVariable BrokenPiggyBank = new SaveDataVariable("BrokenPiggyBank", false);
        public static SaveDataVariable TerrariumOpened = new SaveDataVariable("TerrariumOpened", false);
        /// <summary>
        /// This is the only variable with a string default.
        /// </summary>
        public static SaveDataVariable ScaredOfInput = new SaveDataVariable("ScaredOfInput", "");

        /// <summary>
        /// The counter starts at 0 and uses the integer form of the constructor.
        /// </summary>
        public static SaveDataVariable SecretTapesUnlocked = new SaveDataVariable("SecretTapesUnlocked", 0);
        /// <summary>
        /// The constant equals the number of per-tape index variables declared below it.
        /// </summary>
        public const int secretTapeCount = 5;

        /// <summary>
        /// The default -1 differs from any non-negative index, so "no index yet" can be told apart
        /// from index 0.
        /// </summary>
        public static SaveDataVariable PatienceSecretTapeIndex = new SaveDataVariable("PatienceSecretTapeIndex", -1);
        public static SaveDataVariable DatabaseSecretTapeIndex = new SaveDataVariable("DatabaseSecretTapeIndex", -1);
        public static SaveDataVariable BlockSecretTapeIndex = new SaveDataVariable("BlockSecretTapeIndex", -1);
        public static SaveDataVariable TrainSecretTapeIndex = new SaveDataVariable("TrainSecretTapeIndex", -1);
        /// <summary>
        /// The key string ends with a space, and it is passed to the constructor exactly as
        /// written.
        /// </summary>
        public static SaveDataVariable CassetteSecretTapeIndex = new SaveDataVariable("CassetteSecretTapeIndex ", -1);


        public static SaveDataVariable ToyEndingObtained = new SaveDataVariable("ToyEndingObtained", false);
        public static SaveDataVariable PopUpEndingObtained = new SaveDataVariable("PopUpEndingObtained", false);
        public static SaveDataVariable BadEndingObtained = new SaveDataVariable("BadEndingObtained", false);
        /// <summary>
        /// Like the cassette tape key, this key text carries a trailing space.
        /// </summary>
        public static SaveDataVariable TrueEndingObtained = new SaveDataVariable("TrueEndingObtained ", false);


        public static SaveDataVariable TVCentered = new SaveDataVariable("TVCentered", false);
    }
}
