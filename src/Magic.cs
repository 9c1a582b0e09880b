using UnityEngine;
using System.Collections;

/// <summary>
/// The board cells a magic or bomb pattern reaches.
/// </summary>
public class Magic
{
    /// <summary>
    /// The board: the gems are its children, named "r{row}c{col}".
    /// </summary>
    public static Transform Display;

    /// <summary>
    /// Names of the gems under Display that pattern value reaches around gem, the gem itself left
    /// out. Value 1 reaches every gem; otherwise value / 5 rings of neighbours, a neighbour being
    /// two rows up or down in the same column, or one row up or down in the next column (as in
    /// Core): 5 is the six neighbours, 10 two rings.
    /// </summary>
    public static ArrayList GetListAffected(GemClass gem, int value)
    {
        ArrayList list = new ArrayList();
        int rings = value / 5;

        for (int i = 0; i < Display.childCount; i++)
        {
            string name = Display.GetChild(i).name;

            if (list.Contains(name) || (gem != null && name == gem.name))
            {
                continue;
            }

            if (value == 1 || Distance(gem, name) <= rings)
            {
                list.Add(name);
            }
        }

        return list;
    }

    private static int Distance(GemClass gem, string name)
    {
        int c = name.IndexOf('c');
        int row = int.Parse(name.Substring(1, c - 1));
        int col = int.Parse(name.Substring(c + 1));
        int cols = Mathf.Abs(gem.col - col);
        int rows = Mathf.Abs(gem.row - row);
        return cols + Mathf.Max(0, (rows - cols) / 2);
    }
}
