/*
 * Holds integer ids for input actions, action categories and players as constants, each tagged
 * with an attribute giving its display name and, for actions, its category. Code can then refer to
 * inputs by named constant instead of raw number.
 */
namespace RewiredConsts {
    public static class Action {
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Horizontal Movement")]
        public const int Horizontal_Movement = 0;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Vertical Movement")]
        public const int Vertical_Movement = 1;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Horizontal Look")]
        public const int Horizontal_Look = 2;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Vertical Look")]
        public const int Vertical_Look = 3;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Interact")]
        public const int Interact = 4;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Pause")]
        public const int Pause = 5;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Crouch")]
        public const int Crouch = 6;
        /// <summary>
        /// The ids are not a dense range: 7 and 8 are not declared before Use, and 10 and 11 are
        /// skipped before Sprint.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Use")]
        public const int Use = 9;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Sprint")]
        public const int Sprint = 12;
    }

    public static class Category {
        /// <summary>
        /// Default is the only category declared, matching the categoryName on every action above.
        /// </summary>
        public const int Default = 0;
    }

    public static class Player {
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = "System")]
        public const int System = 9999999;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = "Player")]
        public const int Player0 = 0;
    }
}
