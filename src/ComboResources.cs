using UnityEngine;

/// <summary>
/// What a combo of exploded (or joined) gems earns.
/// </summary>
public class Combo
{
    public int points;
    public int mana;
    public int seconds;
}

public class ComboResources
{
    /// <summary>
    /// Points, mana and seconds for a combo of count gems, growing with count.
    /// </summary>
    public static Combo GetResourcesByCombo(int count)
    {
        Combo combo = new Combo();
        combo.points = count * count * 5;
        combo.mana = count * 2;
        combo.seconds = count / 2;
        return combo;
    }

    /// <summary>
    /// The Magic pattern of a magic or bomb gem's number (5..19): the six neighbours below 12,
    /// two rings from 12 on.
    /// </summary>
    public static int GetMagicByCombo(int faceID)
    {
        if (faceID < 12)
        {
            return 5;
        }
        return 10;
    }
}
