/*
 * Mod wraps remainders: Mod(-1, 3) is (-1 + 3) % 3 = 2.
 */
using UnityEngine;

public class Util : MonoBehaviour
{
    public static int Mod(int a, int b)
    {
        return (a % b + b) % b;
    }
}
