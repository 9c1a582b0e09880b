using UnityEngine;

public class StringUtils
{
    /// <summary>
    /// Pads the value with zeros to the length of the mask: GetZeros(42, "0000") gives "0042".
    /// </summary>
    public static string GetZeros(int value, string mask)
    {
        return value.ToString(mask);
    }

    /// <summary>
    /// Seconds as "m:ss": 75 gives "1:15".
    /// </summary>
    public static string ToDigitalTimer(int seconds)
    {
        return (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }
}
