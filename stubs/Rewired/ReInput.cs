// Replacement for Rewired's ReInput, InputAction and UserDataStore: actions and players from Resources/Rewired/DefaultMaps.json, each player's keyboard and mouse maps kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public const string DataPath = "Rewired/DefaultMaps";

        static InputData data;
        static readonly Dictionary<int, Player> created = new Dictionary<int, Player>();

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static UserDataStore userDataStore { get; } = new UserDataStore();

        /// <summary>The actions, map categories, layouts and players' default maps, read once from the data file.</summary>
        internal static InputData Data
        {
            get
            {
                if (data != null) return data;
                TextAsset asset = Resources.Load<TextAsset>(DataPath);
                if (asset == null) Debug.LogError("Rewired: the input data Resources/" + DataPath + ".json is missing.");
                data = asset != null ? JsonUtility.FromJson<InputData>(asset.text) : new InputData();
                return data;
            }
        }

        internal static IEnumerable<Player> CreatedPlayers { get { return created.Values; } }

        internal static InputAction FindAction(int actionId)
        {
            ActionData a = Data.actions.FirstOrDefault(x => x.id == actionId);
            return a == null ? null : new InputAction(a);
        }

        /// <summary>Forgets the players and their maps (so they reload from the defaults and PlayerPrefs) and any listening InputMapper.</summary>
        internal static void Forget()
        {
            data = null;
            created.Clear();
            ActionElementMap.nextId = 1;
            InputMapper.Forget();
        }

        public class PlayerHelper
        {
            public Player GetPlayer(int playerId)
            {
                if (created.TryGetValue(playerId, out Player player)) return player;
                PlayerData p = Data.players.FirstOrDefault(x => x.id == playerId);
                if (p == null) { Debug.LogError("Rewired: no player has the id " + playerId + "."); return null; }
                player = new Player(p);
                created[playerId] = player;
                userDataStore.Load(player);
                return player;
            }
        }

        public class MappingHelper
        {
            public InputAction GetAction(int actionId)
            {
                InputAction action = FindAction(actionId);
                if (action == null) Debug.LogError("Rewired: no action has the id " + actionId + ".");
                return action;
            }
        }
    }

    /// <summary>An action of the input data: its id, names and whether it is an axis.</summary>
    public class InputAction
    {
        internal readonly bool isAxis;
        internal readonly string positiveDescriptiveName, negativeDescriptiveName;

        internal InputAction(ActionData data)
        {
            id = data.id;
            name = data.name;
            descriptiveName = string.IsNullOrEmpty(data.descriptiveName) ? data.name : data.descriptiveName;
            isAxis = data.type == "Axis";
            positiveDescriptiveName = string.IsNullOrEmpty(data.positiveDescriptiveName) ? descriptiveName : data.positiveDescriptiveName;
            negativeDescriptiveName = string.IsNullOrEmpty(data.negativeDescriptiveName) ? descriptiveName : data.negativeDescriptiveName;
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
    }

    /// <summary>Keeps each made player's keyboard and mouse maps in PlayerPrefs as a JSON string.</summary>
    public class UserDataStore
    {
        internal static string Key(Player player) { return "Rewired.Player" + player.id + ".Maps"; }

        public void Save()
        {
            foreach (Player player in ReInput.CreatedPlayers)
            {
                var saved = new PlayerData { id = player.id, name = player.name };
                saved.maps = player.controllers.maps.All
                    .Where(m => m.controllerType == ControllerType.Keyboard || m.controllerType == ControllerType.Mouse)
                    .Select(m => m.ToData()).ToArray();
                PlayerPrefs.SetString(Key(player), JsonUtility.ToJson(saved));
            }
            PlayerPrefs.Save();
        }

        /// <summary>Puts a player's saved keyboard and mouse maps in place of its defaults, when it has any.</summary>
        internal void Load(Player player)
        {
            string json = PlayerPrefs.GetString(Key(player), "");
            if (json == "") return;
            PlayerData saved;
            try { saved = JsonUtility.FromJson<PlayerData>(json); }
            catch (ArgumentException e) { Debug.LogError("Rewired: the saved maps of " + player.name + " can't be read: " + e.Message); return; }
            player.controllers.maps.Replace(ControllerType.Keyboard, saved.maps);
            player.controllers.maps.Replace(ControllerType.Mouse, saved.maps);
        }
    }

    // ---- the data file's form (also the saved form of a player's maps) ----

    [Serializable]
    internal class InputData
    {
        public string[] categories = new string[0];
        public string[] layouts = new string[0];
        public ActionData[] actions = new ActionData[0];
        public PlayerData[] players = new PlayerData[0];
    }

    [Serializable]
    internal class ActionData
    {
        public int id;
        public string name;
        public string type = "Button";
        public string descriptiveName, positiveDescriptiveName, negativeDescriptiveName;
    }

    [Serializable]
    internal class PlayerData
    {
        public int id;
        public string name;
        public MapData[] maps = new MapData[0];
    }

    [Serializable]
    internal class MapData
    {
        public string controller;
        public string category = "Default";
        public string layout = "Default";
        public bool enabled = true;
        public ElementData[] elements = new ElementData[0];
    }

    /// <summary>One element map: the action, the element by name ("W", "Left Mouse Button", "Mouse Horizontal"), the part of an axis element, and the pole it gives the action.</summary>
    [Serializable]
    internal class ElementData
    {
        public int action;
        public string element;
        public string range = "Full";
        public string contribution = "Positive";
        public string modifiers = "None";
        public bool invert;
    }
}
