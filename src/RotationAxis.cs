/// <summary>
/// The local axis a dial, combination wheel or flip button turns about.
/// </summary>
public enum RotationAxis
{
    X,
    Y,
    Z
}
