/*
 * Wraps an int into [min, max), so 5 in [0, 4) gives 1 and -1 gives 3; if min equals max, the %
 * throws DivideByZeroException.
 */
using UnityEngine;

public static class IntExtensions
{
    public static int Wrap(this int value, int min, int max)
    {
        int range = max - min;
        if (value >= min)
        {
            return min + (value - min) % range;
        }

        value = min + (min - value);
        int val = min + (value - min) % range;
        return min + (max - val) % range;
    }
}
