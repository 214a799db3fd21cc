/*
 * Serializable pair naming an original tape scene and its replacement scene.
 */
using System;
using UnityEngine;

[Serializable]
public class ReplacementSceneInfo
{
    public SceneData originalScene;
    public SceneData replacementScene;
}
