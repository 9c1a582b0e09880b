using UnityEngine;

/// <summary>
/// Gem numbers and the resource paths of gem textures and prefabs.
/// </summary>
public class Types
{
    /// <summary>
    /// Two gems that add up to this turn black and explode.
    /// </summary>
    public const int Black = 10;

    public const string TypeSelected = "Prefabs/Gem";
    public const string Hand = "Prefabs/Hand";
    public const string Hint = "Prefabs/Hint";
    public const string IceFX = "Prefabs/IceFX";

    /// <summary>
    /// The face of a number in the current numeral mode (GameData.NUMBER_MODE).
    /// </summary>
    public static string GetTextureBy(int id)
    {
        if (GameData.NUMBER_MODE == GameData.NUMBER_MODE_MAYAN)
        {
            return GetTextureByMayan(id);
        }
        return GetTextureByArabigo(id);
    }

    /// <summary>
    /// A named face, such as the blank "default1".."default3".
    /// </summary>
    public static string GetTextureBy(string name)
    {
        return "Gems/" + name;
    }

    public static string GetTextureByMayan(int id)
    {
        return "Gems/Mayan/" + id;
    }

    public static string GetTextureByArabigo(int id)
    {
        return "Gems/Arabigo/" + id;
    }

    public static string GetTextureByBW(int id)
    {
        return "Gems/BW/" + id;
    }

    public static string GetTextureRock()
    {
        return "Gems/Rock";
    }

    public static string GetTextureMagicCoinByNumber(int id)
    {
        return "Gems/Magic/" + id;
    }

    /// <summary>
    /// A bomb's face for its number and countdown step (1..8).
    /// </summary>
    public static string GetTextureBombByMagic(int id, int status)
    {
        return "Gems/Bomb/" + id + "_" + status;
    }

    public static string GetTextureBombByMagicDisabled()
    {
        return "Gems/Bomb/Disabled";
    }
}
