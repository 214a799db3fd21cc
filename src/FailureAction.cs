/// <summary>
/// What a tape scene does once its failure videos are used up (SceneData.FailureAction).
/// </summary>
public enum FailureAction
{
    FailClip
}
