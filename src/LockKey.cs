/// <summary>
/// A holdable key that opens a KeyLock when its code matches the lock's code.
/// </summary>
public class LockKey : HoldableObject
{
    public int code;
}
