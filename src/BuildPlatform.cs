/// <summary>
/// The store or platform a build targets (BuildManager.buildPlatform). No code names a value yet.
/// </summary>
public enum BuildPlatform
{
}
