// Replacement for Rewired's controller maps: a keyboard or mouse map of element maps (element → action pole), their assignment and the value each element gives from the engine's Input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Keeps keyboard and mouse controller maps as lists of element maps, each tying a key, mouse
    /// button or mouse axis (or one half of that axis) to an action and a pole. Maps are built from
    /// saved MapData by FromData, which looks up each element by name and passes it through Assign,
    /// and they are written back by ToData. Assign reuses the element map whose id the assignment
    /// names, or else adds one with the next id from a static counter that all maps share. An
    /// element map's value comes from the held, down and up key sets and the mouse delta of Input,
    /// and modifier keys are checked only where a keyboard binding carries them. The before flag
    /// rebuilds a key's state as it was ahead of this frame's presses and releases.
    /// </summary>
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }
    public enum ControllerElementType { Axis, Button }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }
    public enum ElementAssignmentType { Button, SplitAxis, FullAxis }

    [Flags]
    public enum ModifierKeyFlags { None = 0, Control = 1, Alt = 2, Shift = 4 }

    public interface IControllerTemplate { }
    public interface IControllerTemplateAxis { }

    public class ControllerMap
    {
        readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
        internal string layoutName;

        internal ControllerMap(ControllerType controllerType) { this.controllerType = controllerType; }

        public ControllerType controllerType { get; }
        public int categoryId { get; internal set; }
        public string categoryName { get; internal set; }
        public bool enabled { get; set; } = true;

        public IList<ActionElementMap> AllMaps { get { return elementMaps.AsReadOnly(); } }

        public bool ContainsElementMap(int elementMapId) { return GetElementMap(elementMapId) != null; }

        public ActionElementMap GetElementMap(int elementMapId) { return elementMaps.Find(m => m.id == elementMapId); }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) { return elementMaps.Where(m => m.actionId == actionId).ToArray(); }

        public bool DeleteElementMap(int elementMapId) { return elementMaps.RemoveAll(m => m.id == elementMapId) > 0; }

        public bool ReplaceOrCreateElementMap(ElementAssignment assignment) { return Assign(assignment) != null; }

        /// <summary>Sets the element map the assignment names (or a new one) to its element and action pole; null when the element is not this controller's.</summary>
        internal ActionElementMap Assign(ElementAssignment a)
        {
            if (a.controllerType != controllerType) return null;
            Element element = Element.Resolve(controllerType, a.elementIdentifierId, a.keyboardKey);
            if (element == null) return null;
            ActionElementMap map = GetElementMap(a.elementMapId);
            if (map == null)
            {
                map = new ActionElementMap { id = ActionElementMap.nextId++, controllerMap = this };
                elementMaps.Add(map);
            }
            map.element = element;
            map.actionId = a.actionId;
            map.axisContribution = a.axisContribution;
            map.invert = a.invert;
            map.modifierKeyFlags = controllerType == ControllerType.Keyboard ? a.modifierKeyFlags : ModifierKeyFlags.None;
            if (element.type == ControllerElementType.Button || a.type == ElementAssignmentType.FullAxis) map.axisRange = AxisRange.Full;
            else map.axisRange = a.axisRange == AxisRange.Negative ? AxisRange.Negative : AxisRange.Positive;
            return map;
        }

        internal static ControllerMap FromData(ControllerType type, MapData data)
        {
            string[] categories = ReInput.Data.categories;
            var map = new ControllerMap(type)
            {
                categoryName = data.category,
                categoryId = Array.IndexOf(categories, data.category),
                layoutName = data.layout,
                enabled = data.enabled
            };
            foreach (ElementData e in data.elements ?? new ElementData[0])
            {
                Element element = Element.Find(type, e.element);
                if (element == null) { Debug.LogError("Rewired: the " + type + " has no element named '" + e.element + "'."); continue; }
                Enum.TryParse(e.range, out AxisRange range);
                Enum.TryParse(e.contribution, out Pole pole);
                Enum.TryParse(e.modifiers, out ModifierKeyFlags modifiers);
                var a = ElementAssignment.CompleteAssignment(type, element.type, element.id, range, element.key, modifiers, e.action, pole, e.invert);
                map.Assign(a);
            }
            return map;
        }

        internal MapData ToData()
        {
            return new MapData
            {
                controller = controllerType.ToString(), category = categoryName, layout = layoutName, enabled = enabled,
                elements = elementMaps.Select(m => new ElementData
                {
                    action = m.actionId, element = m.elementIdentifierName, range = m.axisRange.ToString(),
                    contribution = m.axisContribution.ToString(), modifiers = m.modifierKeyFlags.ToString(), invert = m.invert
                }).ToArray()
            };
        }
    }

    /// <summary>One binding of a map: an element (key, mouse button or mouse axis, or a half of that axis) giving an action a pole.</summary>
    public class ActionElementMap
    {
        internal static int nextId = 1;
        internal Element element;

        internal ActionElementMap() { }

        public ActionElementMap(ActionElementMap source)
        {
            id = source.id;
            element = source.element;
            actionId = source.actionId;
            axisContribution = source.axisContribution;
            axisRange = source.axisRange;
            invert = source.invert;
            modifierKeyFlags = source.modifierKeyFlags;
            controllerMap = source.controllerMap;
        }

        public int id { get; internal set; }
        public int actionId { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public bool invert { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }
        public ControllerElementType elementType { get { return element.type; } }
        public int elementIdentifierId { get { return element.id; } }
        public string elementIdentifierName { get { return element.name; } }
        public KeyCode keyCode { get { return element.controller == ControllerType.Keyboard ? element.key : KeyCode.None; } }

        bool FullAxis { get { return element.type == ControllerElementType.Axis && axisRange == AxisRange.Full; } }

        /// <summary>The action's name for this binding: an axis action's positive or negative name for a button or half axis, else its descriptive name.</summary>
        public string actionDescriptiveName
        {
            get
            {
                InputAction action = ReInput.FindAction(actionId);
                if (action == null) return "";
                if (!action.isAxis || FullAxis) return action.descriptiveName;
                return axisContribution == Pole.Positive ? action.positiveDescriptiveName : action.negativeDescriptiveName;
            }
        }

        /// <summary>Whether a remap screen shows this binding in the field of that range: full axes in the full field, buttons and half axes in their pole's field.</summary>
        public bool ShowInField(AxisRange fieldAxisRange)
        {
            if (FullAxis) return fieldAxisRange == AxisRange.Full;
            return fieldAxisRange == (axisContribution == Pole.Positive ? AxisRange.Positive : AxisRange.Negative);
        }

        /// <summary>What this binding gives its action now or (before) at the end of the last frame; mouse motion counts only now.</summary>
        internal float Value(bool before)
        {
            float v;
            if (element.type == ControllerElementType.Button) v = Held(element.key, before) && ModifiersHeld(before) ? 1f : 0f;
            else
            {
                float raw = element.id == Element.MouseX ? Input.mouseDelta.x : Input.mouseDelta.y;
                v = axisRange == AxisRange.Full ? raw : axisRange == AxisRange.Positive ? Math.Max(raw, 0f) : Math.Max(-raw, 0f);
            }
            if (axisContribution == Pole.Negative) v = -v;
            return invert ? -v : v;
        }

        /// <summary>Whether this binding's key went down and up again within this frame.</summary>
        internal bool Tapped()
        {
            KeyCode k = element.key;
            return element.type == ControllerElementType.Button && Input.down.Contains(k) && Input.up.Contains(k) && !Input.held.Contains(k) && ModifiersHeld(false);
        }

        bool ModifiersHeld(bool before)
        {
            return Needs(ModifierKeyFlags.Control, KeyCode.LeftControl, KeyCode.RightControl, before)
                && Needs(ModifierKeyFlags.Alt, KeyCode.LeftAlt, KeyCode.RightAlt, before)
                && Needs(ModifierKeyFlags.Shift, KeyCode.LeftShift, KeyCode.RightShift, before);
        }

        bool Needs(ModifierKeyFlags flag, KeyCode left, KeyCode right, bool before)
        {
            return (modifierKeyFlags & flag) == 0 || Held(left, before) || Held(right, before);
        }

        /// <summary>A key's state now, or before this frame's presses and releases.</summary>
        static bool Held(KeyCode k, bool before)
        {
            if (!before) return Input.held.Contains(k);
            return !Input.down.Contains(k) && (Input.held.Contains(k) || Input.up.Contains(k));
        }
    }

    public struct ElementAssignment
    {
        internal ControllerType controllerType;
        internal ControllerElementType elementType;
        internal int elementIdentifierId;
        internal AxisRange axisRange;
        internal KeyCode keyboardKey;
        internal ModifierKeyFlags modifierKeyFlags;
        internal int actionId;
        internal Pole axisContribution;
        internal bool invert;
        internal int elementMapId;
        public ElementAssignmentType type;

        /// <summary>An assignment that makes a new element map; its type follows the element (button, half axis or full axis).</summary>
        public static ElementAssignment CompleteAssignment(ControllerType controllerType, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
        {
            return new ElementAssignment
            {
                controllerType = controllerType, elementType = elementType, elementIdentifierId = elementIdentifierId, axisRange = axisRange,
                keyboardKey = keyboardKey, modifierKeyFlags = modifierKeyFlags, actionId = actionId, axisContribution = axisContribution,
                invert = invert, elementMapId = -1,
                type = elementType == ControllerElementType.Button ? ElementAssignmentType.Button : axisRange == AxisRange.Full ? ElementAssignmentType.FullAxis : ElementAssignmentType.SplitAxis
            };
        }
    }

    /// <summary>What an InputMapper is about to assign: the action and pole, the map, and the element map it replaces (null for a new one).</summary>
    public class ElementAssignmentInfo
    {
        public InputAction action { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }
        public ControllerType controllerType { get; internal set; }
        public ActionElementMap elementMap { get; internal set; }
    }

    /// <summary>An element map already using the element an InputMapper is about to assign.</summary>
    public struct ElementAssignmentConflictInfo
    {
        public ControllerType controllerType { get; internal set; }
        public ActionElementMap elementMap { get; internal set; }
    }

    /// <summary>A keyboard key (id = its KeyCode) or a mouse axis or button (ids 0 to 4), with its name.</summary>
    internal class Element
    {
        internal const int MouseX = 0, MouseY = 1;

        internal ControllerType controller;
        internal int id;
        internal string name;
        internal ControllerElementType type;
        internal KeyCode key;

        static List<Element> keyboard, mouse;

        internal static List<Element> Of(ControllerType controller)
        {
            if (keyboard == null)
            {
                keyboard = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().Where(k => k != KeyCode.None && !IsMouse(k))
                    .Select(k => new Element { controller = ControllerType.Keyboard, id = (int)k, name = KeyName(k), type = ControllerElementType.Button, key = k }).ToList();
                // The mouse here has only two axes and three buttons, with no wheel axis, whereas
                // Rewired's mouse also offers wheel axes and further buttons.
                mouse = new List<Element>
                {
                    new Element { controller = ControllerType.Mouse, id = MouseX, name = "Mouse Horizontal", type = ControllerElementType.Axis },
                    new Element { controller = ControllerType.Mouse, id = MouseY, name = "Mouse Vertical", type = ControllerElementType.Axis },
                    new Element { controller = ControllerType.Mouse, id = 2, name = "Left Mouse Button", type = ControllerElementType.Button, key = KeyCode.Mouse0 },
                    new Element { controller = ControllerType.Mouse, id = 3, name = "Right Mouse Button", type = ControllerElementType.Button, key = KeyCode.Mouse1 },
                    new Element { controller = ControllerType.Mouse, id = 4, name = "Middle Mouse Button", type = ControllerElementType.Button, key = KeyCode.Mouse2 },
                };
            }
            // Joystick and Custom controllers get an empty element list here. Assign therefore
            // returns null for them, and FromData logs an error for every element of such a map.
            // Rewired itself gives joysticks their own elements.
            return controller == ControllerType.Keyboard ? keyboard : controller == ControllerType.Mouse ? mouse : new List<Element>();
        }

        internal static bool IsMouse(KeyCode k) { return k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2; }

        internal static Element Find(ControllerType controller, string name) { return Of(controller).Find(e => e.name == name); }

        /// <summary>A keyboard element by its key when one is given, else any element by id.</summary>
        internal static Element Resolve(ControllerType controller, int id, KeyCode key)
        {
            if (controller == ControllerType.Keyboard && key != KeyCode.None) return Of(controller).Find(e => e.key == key);
            return Of(controller).Find(e => e.id == id);
        }

        internal static Element ForKey(KeyCode key)
        {
            return Of(IsMouse(key) ? ControllerType.Mouse : ControllerType.Keyboard).Find(e => e.key == key && key != KeyCode.None);
        }

        /// <summary>"Alpha1" → "1", "LeftShift" → "Left Shift", "W" → "W".</summary>
        static string KeyName(KeyCode k)
        {
            if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((int)(k - KeyCode.Alpha0)).ToString();
            string s = k.ToString(), name = "";
            for (int i = 0; i < s.Length; i++)
                name += (i > 0 && char.IsUpper(s[i]) && char.IsLower(s[i - 1]) ? " " : "") + s[i];
            return name;
        }
    }
}
