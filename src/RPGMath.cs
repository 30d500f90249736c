/*
 * Scrambles and unscrambles integer IDs by multiplying with a fixed constant and keeping only the
 * low 31 bits.
 */
using UnityEngine;

public class RPGMath : MonoBehaviour
{

    #region Wall ID Encode/Decoding

    private static int Prime = (int)1580030173;

    private static int PrimeInverse = (int)59260789;

    public int v;

    public static int EncodeId(int input)
    {
        // Overflow wraps in C#'s default unchecked context, and the mask clears the sign bit, so
        // results lie in 0..int.MaxValue.
        return ((input * Prime) & 2147483647);
    }

    public static int DecodeId(int input)
    {
        return ((input * PrimeInverse) & 2147483647);
    }

    #endregion
}
