/*
 * Serializable pairing of a list of scenes with the one scene that replaces them; it holds data
 * only.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ReplacementSceneInfoSets
{
    public List<SceneData> originalScenes;
    public SceneData replacementScene;
}
