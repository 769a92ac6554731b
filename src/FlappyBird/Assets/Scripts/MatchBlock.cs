/*
 * Holds one grid cell's position and color, plus four neighbour links that start null and are set
 * through the public fields.
 */
using UnityEngine;

public class MatchBlock
{
    public int X { get; private set; }
    public int Y { get; private set; }
    public Block.COLOR Color { get; private set; }

    public MatchBlock Left;
    public MatchBlock Right;
    public MatchBlock Top;
    public MatchBlock Bottom;

    public MatchBlock(int x, int y, Block.COLOR col)
    {
        X = x;
        Y = y;
        Color = col;
        Left = null;
        Right = null;
        Top = null;
        Bottom = null;
    }
}
