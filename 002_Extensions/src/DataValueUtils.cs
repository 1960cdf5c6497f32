/*
 * Decays a float DataValue toward zero at falloffSpeed per second, clamped so it never goes below
 * 0.
 */
using System;

public static class DataValueUtils
{
    public static void Falloff(DataValue<float> value, float falloffSpeed)
    {
        value.SetValue(Math.Max(0, value.GetTypedValue() - (falloffSpeed * UnityEngine.Time.deltaTime)));
    }
}
