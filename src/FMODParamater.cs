/// <summary>
/// Pairs an FMOD parameter name with the value AudioManager.PlaySFX sets on the event.
/// </summary>
public class FMODParamater
{
    public string paramaterName;
    public float paramaterValue;

    public FMODParamater(string paramName, float paramValue)
    {
        paramaterName = paramName;
        paramaterValue = paramValue;
    }
}
