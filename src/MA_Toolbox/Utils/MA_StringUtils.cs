/*
 * Builds random strings of upper and lower case letters, each drawn independently. A length of
 * zero or less returns an empty string.
 */
using UnityEngine;

namespace MA_Toolbox.Utils
{
    public static class MA_StringUtils
    {
        private const string ALPHABET = "aAbBcCdDeEfFgGhHiIjJkKlLmMnNoOpPqQrRsStTuUvVwWxXyYzZ";

        public static string RandomAlphabetString(int length)
        {
            string toReturn = "";

            for (int i = 0; i < length; i++)
            {
                toReturn += RandomAlphabetChar().ToString();
            }

            return toReturn;
        }

        public static char RandomAlphabetChar()
        {
            // The integer Random.Range excludes its maximum, so the index covers all 52 letters.
            return ALPHABET[Random.Range(0, ALPHABET.Length)];
        }
    }
}
