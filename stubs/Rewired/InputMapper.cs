// Replacement for Rewired's InputMapper: listens each frame (through one hidden component) for the next key, mouse button or mouse motion, reports conflicts, assigns it to the action and stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class InputMapper
    {
        const float MouseMotionThreshold = 1f;

        static readonly List<InputMapper> listening = new List<InputMapper>();
        static Listener listener;

        Context context;
        int startFrame;
        float startTime;
        bool awaitingResponse;
        readonly Dictionary<KeyCode, float> modifiersDownAt = new Dictionary<KeyCode, float>();

        public Options options { get; set; } = new Options();

        public event Action<ConflictFoundEventData> ConflictFoundEvent;
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;

        /// <summary>Starts listening for the element to assign to the context's action, from the next frame on.</summary>
        public bool Start(Context context)
        {
            if (context == null || context.controllerMap == null) { Debug.LogError("Rewired: InputMapper.Start needs a context with a controller map."); return false; }
            this.context = context;
            startFrame = Time.frameCount;
            startTime = Time.unscaledTime;
            awaitingResponse = false;
            modifiersDownAt.Clear();
            if (!listening.Contains(this)) listening.Add(this);
            if (listener == null)
            {
                var go = new GameObject("Rewired InputMapper Listener");
                UnityEngine.Object.DontDestroyOnLoad(go);
                listener = go.AddComponent<Listener>();
            }
            return true;
        }

        public void Stop()
        {
            if (!listening.Remove(this)) return;
            awaitingResponse = false;
            StoppedEvent?.Invoke(new StoppedEventData());
        }

        internal static void Forget()
        {
            listening.Clear();
            listener = null;
        }

        /// <summary>One frame of listening: the timeout (in real time), then the input.</summary>
        void Poll()
        {
            if (options.timeout > 0f && Time.unscaledTime - startTime >= options.timeout) { Stop(); return; }
            if (awaitingResponse || Time.frameCount <= startFrame) return;
            // Any map that is not a keyboard map listens to the mouse here, while Rewired's
            // InputMapper also listens for joystick and custom controller elements.
            ElementAssignment? found = context.controllerMap.controllerType == ControllerType.Keyboard ? KeyboardInput() : MouseInput();
            if (found != null) Assign(found.Value);
        }

        ElementAssignment? KeyboardInput()
        {
            foreach (KeyCode k in Input.down) if (Modifier(k) != ModifierKeyFlags.None) modifiersDownAt[k] = Time.unscaledTime;
            foreach (KeyCode k in modifiersDownAt.Keys.ToArray()) if (!Input.held.Contains(k)) modifiersDownAt.Remove(k);
            foreach (KeyCode k in Input.down)
            {
                if (Element.IsMouse(k) || Modifier(k) != ModifierKeyFlags.None) continue;
                ModifierKeyFlags held = Input.held.Aggregate(ModifierKeyFlags.None, (f, h) => f | Modifier(h));
                return Button(Element.ForKey(k), held);
            }
            if (!options.allowKeyboardModifierKeyAsPrimary) return null;
            foreach (var pair in modifiersDownAt)
                if (Time.unscaledTime - pair.Value >= options.holdDurationToMapKeyboardModifierKeyAsPrimary) return Button(Element.ForKey(pair.Key), ModifierKeyFlags.None);
            return null;
        }

        ElementAssignment? MouseInput()
        {
            foreach (KeyCode k in Input.down) if (Element.IsMouse(k)) return Button(Element.ForKey(k), ModifierKeyFlags.None);
            Vector2 d = Input.mouseDelta;
            if (!options.ignoreMouseXAxis && Math.Abs(d.x) >= MouseMotionThreshold) return Axis(Element.MouseX, d.x);
            if (!options.ignoreMouseYAxis && Math.Abs(d.y) >= MouseMotionThreshold) return Axis(Element.MouseY, d.y);
            return null;
        }

        ElementAssignment? Button(Element element, ModifierKeyFlags modifiers)
        {
            if (element == null || context.actionRange == AxisRange.Full && !options.allowButtonsOnFullAxisAssignment) return null;
            return Assignment(element, AxisRange.Full, modifiers);
        }

        ElementAssignment? Axis(int elementId, float motion)
        {
            Element element = Element.Of(ControllerType.Mouse).Find(e => e.id == elementId);
            AxisRange range = context.actionRange == AxisRange.Full ? AxisRange.Full : motion > 0f ? AxisRange.Positive : AxisRange.Negative;
            return Assignment(element, range, ModifierKeyFlags.None);
        }

        ElementAssignment Assignment(Element element, AxisRange range, ModifierKeyFlags modifiers)
        {
            Pole pole = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            ElementAssignment a = ElementAssignment.CompleteAssignment(element.controller, element.type, element.id, range, element.key, modifiers, context.actionId, pole, false);
            a.elementMapId = context.actionElementMapToReplace?.id ?? -1;
            return a;
        }

        /// <summary>Reports the other element maps of the map that use the same element; on Replace (or with none) deletes them and assigns.</summary>
        void Assign(ElementAssignment a)
        {
            ControllerMap map = context.controllerMap;
            var conflicts = map.AllMaps
                .Where(m => m.id != a.elementMapId && m.elementIdentifierId == a.elementIdentifierId && m.modifierKeyFlags == a.modifierKeyFlags && Overlaps(m.axisRange, a.axisRange))
                .Select(m => new ElementAssignmentConflictInfo { controllerType = map.controllerType, elementMap = m }).ToList();
            void Complete(ConflictResponse response)
            {
                if (!awaitingResponse || !listening.Contains(this)) return;
                awaitingResponse = false;
                foreach (ElementAssignmentConflictInfo c in conflicts) c.elementMap.controllerMap.DeleteElementMap(c.elementMap.id);
                ActionElementMap result = map.Assign(a);
                if (result != null) InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = result });
                Stop();
            }
            awaitingResponse = true;
            if (conflicts.Count == 0 || ConflictFoundEvent == null) { Complete(ConflictResponse.Replace); return; }
            ConflictFoundEvent(new ConflictFoundEventData
            {
                assignment = new ElementAssignmentInfo
                {
                    action = ReInput.FindAction(context.actionId), axisContribution = a.axisContribution, controllerMap = map,
                    controllerType = map.controllerType, elementMap = context.actionElementMapToReplace
                },
                conflicts = conflicts,
                responseCallback = Complete
            });
        }

        static bool Overlaps(AxisRange x, AxisRange y) { return x == AxisRange.Full || y == AxisRange.Full || x == y; }

        static ModifierKeyFlags Modifier(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.LeftControl: case KeyCode.RightControl: return ModifierKeyFlags.Control;
                case KeyCode.LeftAlt: case KeyCode.RightAlt: return ModifierKeyFlags.Alt;
                case KeyCode.LeftShift: case KeyCode.RightShift: return ModifierKeyFlags.Shift;
                default: return ModifierKeyFlags.None;
            }
        }

        /// <summary>The hidden component whose Update polls the listening mappers each frame.</summary>
        class Listener : MonoBehaviour
        {
            void Update()
            {
                foreach (InputMapper m in listening.ToArray()) if (listening.Contains(m)) m.Poll();
            }
        }

        public class Options
        {
            public bool allowButtonsOnFullAxisAssignment = true;
            public bool allowKeyboardModifierKeyAsPrimary;
            public float holdDurationToMapKeyboardModifierKeyAsPrimary = 1f;
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
            public float timeout = 5f;
        }

        public class Context
        {
            public int actionId;
            public AxisRange actionRange;
            public ControllerMap controllerMap;
            public ActionElementMap actionElementMapToReplace;
        }

        /// <summary>
        /// Only Replace exists here, while Rewired's ConflictResponse also offers Cancel, Add and
        /// Ignore.
        /// </summary>
        public enum ConflictResponse { Replace }

        public class ConflictFoundEventData
        {
            public ElementAssignmentInfo assignment { get; internal set; }
            public IList<ElementAssignmentConflictInfo> conflicts { get; internal set; }
            public Action<ConflictResponse> responseCallback { get; internal set; }
        }

        public class InputMappedEventData
        {
            public ActionElementMap actionElementMap { get; internal set; }
        }

        public class StoppedEventData { }
    }
}
