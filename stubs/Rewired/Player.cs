// Replacement for Rewired's Player: reads the engine's keyboard and mouse Input through the player's enabled controller maps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        internal readonly int id;
        internal readonly string name;

        internal Player(PlayerData data)
        {
            id = data.id;
            name = data.name;
            controllers = new ControllerHelper(data.maps);
        }

        public ControllerHelper controllers { get; }

        public float GetAxis(int actionId) { return Value(actionId, false, out _); }

        public bool GetButton(int actionId) { return Value(actionId, false, out _) != 0f; }

        public bool GetButtonDown(int actionId)
        {
            float now = Value(actionId, false, out bool tapped);
            return Value(actionId, true, out _) == 0f && (now != 0f || tapped);
        }

        public bool GetButtonUp(int actionId)
        {
            float now = Value(actionId, false, out bool tapped);
            return now == 0f && (Value(actionId, true, out _) != 0f || tapped);
        }

        /// <summary>
        /// The action's value now or (before) at the end of the last frame: the bound buttons' poles
        /// (held = ±1, summed and clamped) plus the bound mouse axes' motion. tapped tells whether a
        /// bound key was pressed and released within this frame.
        /// </summary>
        float Value(int actionId, bool before, out bool tapped)
        {
            float buttons = 0f, axes = 0f;
            tapped = false;
            foreach (ControllerMap map in controllers.maps.All)
            {
                if (!map.enabled) continue;
                foreach (ActionElementMap m in map.AllMaps)
                {
                    if (m.actionId != actionId) continue;
                    if (m.elementType == ControllerElementType.Button)
                    {
                        buttons += m.Value(before);
                        tapped |= m.Tapped();
                    }
                    else axes += m.Value(before);
                }
            }
            return Mathf.Clamp(buttons, -1f, 1f) + axes;
        }

        public class ControllerHelper
        {
            internal ControllerHelper(MapData[] defaults) { maps = new MapHelper(defaults); }

            public MapHelper maps { get; }

            public class MapHelper
            {
                readonly List<ControllerMap> list = new List<ControllerMap>();
                readonly MapData[] defaults;

                internal MapHelper(MapData[] defaults)
                {
                    this.defaults = defaults;
                    Add(defaults, null);
                }

                internal IEnumerable<ControllerMap> All { get { return list.ToArray(); } }

                /// <summary>The keyboard's or mouse's map (controller id 0) of that category and layout, or null.</summary>
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    if (controllerId != 0) return null;
                    return list.FirstOrDefault(m => m.controllerType == controllerType && m.categoryName == categoryName && m.layoutName == layoutName);
                }

                /// <summary>Puts fresh copies of the player's default maps for that controller type in place of its maps.</summary>
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    Replace(controllerType, defaults);
                }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    foreach (ControllerMap m in list) if (m.categoryName == categoryName) m.enabled = state;
                }

                internal void Replace(ControllerType controllerType, MapData[] maps)
                {
                    list.RemoveAll(m => m.controllerType == controllerType);
                    Add(maps, controllerType);
                }

                internal void Add(MapData[] maps, ControllerType? only)
                {
                    foreach (MapData data in maps ?? new MapData[0])
                    {
                        if (!Enum.TryParse(data.controller, out ControllerType type) || type != ControllerType.Keyboard && type != ControllerType.Mouse)
                        {
                            Debug.LogError("Rewired: a map's controller '" + data.controller + "' is not Keyboard or Mouse.");
                            continue;
                        }
                        if (only == null || only == type) list.Add(ControllerMap.FromData(type, data));
                    }
                }
            }
        }
    }
}
