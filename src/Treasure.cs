using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A treasure: its name (also the name of its gem sprite) and the treasure gems to collect.
/// </summary>
public class TreasureObject
{
    public string name;
    public int value;

    public TreasureObject(string name, int value)
    {
        this.name = name;
        this.value = value;
    }
}

/// <summary>
/// The 30 treasures, three per stage, in the order of the gem sprites.
/// </summary>
public class Treasure
{
    private static List<TreasureObject> treasures = new List<TreasureObject>();

    private static string[] names = new string[]
    {
        "Jade", "Obsidian", "Turquoise",
        "Amber", "Quartz", "Coral",
        "Pearl", "Onyx", "Opal",
        "Topaz", "Garnet", "Amethyst",
        "Emerald", "Sapphire", "Ruby",
        "Agate", "Malachite", "Lapis",
        "Jasper", "Citrine", "Peridot",
        "Spinel", "Tourmaline", "Aquamarine",
        "Moonstone", "Sunstone", "Bloodstone",
        "Alexandrite", "Tanzanite", "Diamond"
    };

    private static int[] values = new int[]
    {
        1, 1, 1,
        1, 1, 2,
        2, 2, 2,
        2, 3, 3,
        3, 3, 3,
        3, 4, 4,
        4, 4, 4,
        4, 5, 5,
        5, 5, 5,
        5, 6, 6
    };

    public static void SetTreasuresByGems()
    {
        treasures.Clear();
        for (int i = 0; i < names.Length; i++)
        {
            treasures.Add(new TreasureObject(names[i], values[i]));
        }
    }

    public static List<TreasureObject> GetTreasuresList()
    {
        return treasures;
    }

    public static TreasureObject GetTreasureObjectById(int id)
    {
        return treasures[id];
    }

    /// <summary>
    /// Gems to explode before the next treasure gem appears, growing with the treasure id.
    /// </summary>
    public static int GetNextTotalGemsByLevel(int id)
    {
        return 10 + 2 * id;
    }
}
