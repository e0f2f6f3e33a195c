/*
 * Hashes with Animator.StringToHash, lowercasing first by default so case is ignored.
 */
using UnityEngine;

public static class StringExtensions
{
    public static int ToHash(this string text, bool toLower = true)
    {
        if (toLower)
        {
            text = text.ToLower();
        }

        return Animator.StringToHash(text);
    }
}
