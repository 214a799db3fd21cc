/*
 * Checks child flip buttons against a list of solutions whenever any of them changes value. Setup
 * gathers the buttons and subscribes CheckState, so SetClickable reaches the buttons only after
 * Setup has run. Each check reports every solution through onCheckSolution, true when each of its
 * matches holds.
 */
using System.Collections.Generic;

public class FlipEmblemActivity : EmblemActivity
{
    private List<FlipEmblemButton> buttons = new List<FlipEmblemButton>();
    public List<FlipEmblemActivitySolution> solutions = new List<FlipEmblemActivitySolution>();

    public override void Setup()
    {
        base.Setup();

        buttons = new List<FlipEmblemButton>(GetComponentsInChildren<FlipEmblemButton>());

        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].onSetState += CheckState;
        }
    }

    public override void SetClickable(bool enablePieces, bool enableInteractCollider)
    {
        base.SetClickable(enablePieces, enableInteractCollider);

        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].clickableObject.SetClickable(enablePieces);
        }
    }

    public void CheckState(FlipEmblemButton button)
    {
        for (int i = 0; i < solutions.Count; i++)
        {
            int correct = 0;

            // A match counts when its button is one of the gathered children and shows the matched
            // value; a solution with no matches passes, since 0 >= 0.
            for(int j = 0; j < solutions[i].matches.Count; j++)
            {
                FlipEmblemActivitySolution.ButtonValueMatch match = solutions[i].matches[j];

                for(int k = 0; k < buttons.Count; k++)
                {
                    if(buttons[k] == match.button && buttons[k].value == match.value)
                    {
                        correct++;
                    }
                }
            }

            bool correctState = correct >= solutions[i].matches.Count;

            if (correctState)
            {
                UnityEngine.Debug.Log("All correct: " + correctState);

                onCheckSolution?.Invoke(this, solutions[i], true);
            }
            else
            {
                onCheckSolution?.Invoke(this, solutions[i], false);
            }
        }
    }
}
