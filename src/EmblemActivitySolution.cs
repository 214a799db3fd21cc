/*
 * Serializable base holding an index that identifies a solution.
 */
using System;

[Serializable]
public class EmblemActivitySolution
{
    public int solutionIndex;
}
