/*
 * A solution that is met when every listed button shows its paired value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FlipEmblemActivitySolution : EmblemActivitySolution
{
    [Serializable]
    public class ButtonValueMatch
    {
        public FlipEmblemButton button;
        public int value;
    }
    public List<ButtonValueMatch> matches = new List<ButtonValueMatch>();
}
