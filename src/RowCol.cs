using UnityEngine;

/// <summary>
/// A cell of the board: its row, column, position and name "r{row}c{col}".
/// </summary>
public class RowCol
{
    public int row;
    public int col;
    public Vector2 point;
    public string name;

    public RowCol(int row, int col, Vector2 point)
    {
        this.row = row;
        this.col = col;
        this.point = point;
        this.name = "r" + row + "c" + col;
    }

    /// <summary>
    /// The column of a cell name: "r12c3" gives 3.
    /// </summary>
    public static int GetColByName(string name)
    {
        return int.Parse(name.Substring(name.IndexOf('c') + 1));
    }
}
