// Replacement for Rewired.Dev's attributes on the generated RewiredConsts ids: the action's category and friendly name, the player's friendly name.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PlayerIdFieldInfoAttribute : Attribute
    {
        public string friendlyName;
    }
}
