/*
 * Wraps a float into [min, max), mirroring values below min, so -1 in [0, 4) gives 3.
 */
using UnityEngine;

public static class FloatExtensions
{
    public static float Wrap(this float value, float min, float max)
    {
        float range = max - min;
        if (value >= min)
        {
            return min + (value - min) % range;
        }

        value = min + (min - value);
        float val = min + (value - min) % range;
        return min + (max - val) % range;
    }
}
