// The stand-in's UI pointer: Engine.ClickUI and Engine.SetSlider deliver the event system's pointer enter and exit, deselect and click events to UI objects, as a mouse on a screen would.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static GameObject uiPointed, uiSelected;

        /// <summary>Points at a UI object and clicks it: the last pointed object gets pointer exit, this one pointer enter; the press selects the target's Selectable (the old selection gets deselect); then the click (a Button raises onClick, an input field takes the focus).</summary>
        public static void ClickUI(GameObject target)
        {
            if (!PointUIAt(target)) return;
            PressUI(target);
            ExecuteUIHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(new PointerEventData()));
        }

        /// <summary>Points at a UI object and drags its Slider (when interactable) to the value, which the slider clamps; its onValueChanged follows.</summary>
        public static void SetSlider(GameObject target, float value)
        {
            if (!PointUIAt(target)) return;
            PressUI(target);
            Slider slider = target.GetComponentInParent<Slider>();
            if (slider != null && slider.Usable) slider.value = value;
        }

        /// <summary>Moves the pointer onto the target, as the event system does: the objects it leaves, from the last pointed one up to the parent both share, get pointer exit; those it enters, from the target up, pointer enter. False when the target is not shown (an inactive object gets no events).</summary>
        static bool PointUIAt(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            if (uiPointed == target) return true;
            Transform common = uiPointed == null ? null : target.transform;
            while (common != null && !uiPointed.transform.IsChildOf(common)) common = common.parent;
            if (uiPointed != null)
                for (Transform t = uiPointed.transform; t != null && t != common; t = t.parent)
                    ExecuteUI<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(new PointerEventData()));
            uiPointed = target;
            for (Transform t = target.transform; t != null && t != common; t = t.parent)
                ExecuteUI<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(new PointerEventData()));
            return true;
        }

        /// <summary>A press selects the nearest interactable Selectable at or above the target, or nothing.</summary>
        static void PressUI(GameObject target)
        {
            Selectable s = target.GetComponentInParent<Selectable>();
            SelectUI(s != null && s.Usable ? s.gameObject : null);
        }

        /// <summary>Makes the object the selected one; the one selected before gets OnDeselect.</summary>
        internal static void SelectUI(GameObject go)
        {
            if (uiSelected == go) return;
            GameObject old = uiSelected;
            uiSelected = go;
            if (old != null) ExecuteUI<IDeselectHandler>(old, h => h.OnDeselect(new BaseEventData()));
        }

        /// <summary>Calls the object's enabled handlers of the event; an exception is logged, as the event system does.</summary>
        static bool ExecuteUI<T>(GameObject go, Action<T> call) where T : class
        {
            T[] handlers = go.components.OfType<T>().Where(h => h is Behaviour b && b.isActiveAndEnabled).ToArray();
            foreach (T h in handlers)
            {
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Length > 0;
        }

        /// <summary>As the event system does for a click: the nearest object from the target up its parents that handles the event gets it.</summary>
        static void ExecuteUIHierarchy<T>(GameObject target, Action<T> call) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent) if (ExecuteUI(t.gameObject, call)) return;
        }

        static partial void ResetUI() { uiPointed = uiSelected = null; }
    }
}
