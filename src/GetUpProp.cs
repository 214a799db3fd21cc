/*
 * A holdable prop carrying the data it presents; GetUpInput calls OnAcceptProp before checking
 * that data.
 */
using UnityEngine;

public class GetUpProp : HoldableObject {
    public bool hideOnPresent;
    public GetUpPromptData promptData;

    public virtual void OnAcceptProp() {
    }
}
