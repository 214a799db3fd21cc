/*
 * Turns its own UI button into a reset that loads the default Rewired keyboard and mouse maps. It
 * then asks the parent remap screen to redraw, so the shown bindings match the restored ones.
 */
using UnityEngine;

public class ResetInputsButton : MonoBehaviour
{
    private UnityEngine.UI.Button button;
    private ControlRemapScreen remapScreen;

    private void Awake()
    {
        button = GetComponent<UnityEngine.UI.Button>();
        button.onClick.AddListener(ResetInputMapping);
        remapScreen = GetComponentInParent<ControlRemapScreen>();
    }

    private void ResetInputMapping()
    {
        Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
        Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Mouse);
        remapScreen.UpdateButtonVisuals();
    }
}
