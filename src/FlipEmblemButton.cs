/*
 * A number button that counts from 0 to maxValue and wraps, turning a prop one step for each
 * change. Awake schedules the start value and listens for click release. Each click advances the
 * value, raises onSetState and animates one step over rotationSpeed seconds, with clicking
 * disabled during the turn.
 */
using System;
using TMPro;
using UnityEngine;

public class FlipEmblemButton : MonoBehaviour
{
    public TextMeshPro text;
    public int maxValue;
    public int value;
    public int startValue;

    public ClickableObject clickableObject;

    public Action<FlipEmblemButton> onSetState;

    public GameObject rotationProp;
    public RotationAxis rotationAxis;
    public bool inverseDirection;
    public bool rotateForwards;

    public float rotationSpeed;
    
    public FMODUnity.EventReference flipSfx;
    private void Awake()
    {
        SetStartValue();

        clickableObject.OnClickUpEvent += OnClick;
    }

    public void SetStartValue()
    {
        StartCoroutine(SetStartValueCoroutine());
    }

    private System.Collections.IEnumerator SetStartValueCoroutine()
    {
        // Waits two frames, so onSetState listeners added in that time hear the change.
        yield return null;
        yield return null;

        if (value != startValue)
        {
            // Turns the prop startValue steps with zero duration, starting one per frame, so the
            // prop matches the shown value without an animation.
            SetState(startValue);

            for (int i = 0; i < startValue; i++)
            {
                StartCoroutine(Rotate(0));
                yield return null;
            }
        }
    }

    private void OnClick(GameObject go)
    {
        // Increments the field itself before wrapping; with maxValue 3, a value of 3 becomes 4 and
        // then 0, which SetState stores.
        int newValue = ++value;

        if(newValue > maxValue)
        {
            newValue = 0;
        }

        SetState(newValue);

        StartCoroutine(Rotate(rotationSpeed));

        AudioManager.PlaySFX(flipSfx);
    }

    public void SetState(int value)
    {
        this.value = value;
        text.text = value.ToString();

        onSetState?.Invoke(this);
    }

    private System.Collections.IEnumerator Rotate(float duration)
    {
        clickableObject.SetClickable(false, false);

        float t = 0;
        Quaternion startRotation = rotationProp.transform.rotation;

        // One step is a full turn split into maxValue + 1 positions, so maxValue 3 gives 90°. Axes
        // other than X, Y and Z keep the Y default.
        Vector3 rotation = new Vector3(0f, 360f / (maxValue + 1), 0f);

        if (rotationAxis == RotationAxis.X)
        {
            rotation = new Vector3(360f / (maxValue + 1), 0f, 0f);
        }
        else if (rotationAxis == RotationAxis.Y)
        {
            rotation = new Vector3(0f, 360f / (maxValue + 1), 0f);
        }
        else if (rotationAxis == RotationAxis.Z)
        {
            rotation = new Vector3(0f, 0f, 360f / (maxValue + 1));
        }

        if(inverseDirection)
        {
            rotation = -rotation;
        }

        Quaternion endRotation;

        if (rotateForwards)
        {
            endRotation = startRotation * Quaternion.Euler(rotation);
        }
        else
        {
            endRotation = startRotation * Quaternion.Euler(-rotation);
        }

        float currentDuration = 0;

        while (t != 1)
        {
            yield return null;

            currentDuration += Time.deltaTime;
            // A duration of 0 makes t infinite, which is clamped to 1, so the turn lands after one
            // frame.
            t = currentDuration / duration;

            if (t > 1)
            {
                t = 1;
            }

            rotationProp.transform.rotation = Quaternion.Lerp(startRotation, endRotation, t);
        }

        clickableObject.SetClickable(true, false);
    }
}
