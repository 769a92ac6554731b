/*
 * Moves blocks down the BlockField grid after rows or matched blocks are removed, using several
 * settling rules: shifting whole rows down, dropping hovering horizontal runs as rigid pieces,
 * letting every block fall to the lowest free cell in its column, and letting blocks above matches
 * fall. The grid is indexed [x, y] with y = 0 at the bottom, and horizontal scans wrap around by
 * width. Every move copies a new instance of the source block into the target cell, sets its
 * position from the source row and empties the source. Most public methods return a reused member
 * list of target cells that their next call clears; GetFirstDrop returns a new list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AfterDrop : MonoBehaviour
{
    /// <summary>
    /// Target cells of the latest row shift, hover drop or match drop; shared by those methods and
    /// cleared at the start of each.
    /// </summary>
    private List<BlockField> dropEffectBlockField;
    /// <summary>
    /// Target cells of the latest DropAllBlock call.
    /// </summary>
    private List<BlockField> dropAllblock;
    private int width;
    private int height;
    /// <summary>
    /// Largest distance any hovering run fell during the latest GetHoverBlocks pass; 0 means
    /// nothing moved.
    /// </summary>
    private int dropLength = 0;
    /// <summary>
    /// Array reference handed in by the caller, so every move made here is seen by every other
    /// holder of the same array.
    /// </summary>
    private BlockField[,] field;

    /// <summary>
    /// Must run before any other method: it stores the grid and creates the two result lists, and
    /// clears them on later calls.
    /// </summary>
    public void Initialize(int w, int h, BlockField[,] f)
    {
        width = w;
        height = h;
        field = f;

        if (dropEffectBlockField == null)
        {
            dropEffectBlockField = new List<BlockField>();
        }

        if (dropAllblock == null)
        {
            dropAllblock = new List<BlockField>();
        }

        dropEffectBlockField.Clear();
        dropAllblock.Clear();
    }

    // line clear -> after drop
    public List<BlockField> LineClearAfterDrop(int y, int dropLength)
    {
        // Every occupied cell from row y + dropLength upward moves down by dropLength. With y = 3
        // and dropLength = 2, row 5 moves to row 3 and row 6 to row 4, so rows y to y + dropLength
        // - 1 receive the moved blocks.
        dropEffectBlockField.Clear();

        for (int i = y + dropLength; i < height; ++i)
        {
            for (int j = 0; j < width; ++j)
            {
                BlockField newField = null;
                newField = field[j, i];

                if (newField.IsEmpty)
                {
                    continue;
                }

                BlockField oldField = field[j, i - dropLength];
                oldField.CopyBlock(newField, Instantiate(newField.SingleBlock, IngameManager.Instance.BlockTrans));
                oldField.SetBlockPosition(i);
                dropEffectBlockField.Add(oldField);

                newField.SetEmpty();
            }
        }

        return dropEffectBlockField;
    }

    // line clear end Hover block drop
    public List<BlockField> AfterDropAction()
    {
        // Returns null when no hovering run fell, so callers can tell a settled field from a list
        // of moved cells.
        if (GetHoverBlocks() <= 0)
        {
            return null;
        }
        else
        {
            return dropEffectBlockField;
        }
    }

    private float GetHoverBlocks()
    {
        dropEffectBlockField.Clear();
        dropLength = 0;

        // Starts at row 1 because a row-0 block rests on the floor and IsHover reads the row below
        // each cell.
        for (int i = 1; i < height; ++i)
        {
            for (int j = 0; j < width; ++j)
            {
                if (field[j, i].IsEmpty)
                {
                    continue;
                }

                List<BlockField> blocks = IsHover(j, i);

                if (blocks != null)
                {
                    if (blocks.Count > 0)
                    {
                        // A run that is not hovering comes back as null and is left in place.
                        SetHoverBlocksList(blocks);
                    }
                }
            }
        }

        return dropLength;
    }

    private void SetHoverBlocksList(List<BlockField> blocks)
    {
        bool isEquality = false;
        int x;
        int y;
        int localBottom;
        int bottom = 0;
        int index = 0;

        // The run falls as one piece, and its landing row is the highest landing row among its
        // columns. Example: under a run at row 5, one column is filled up to row 1 and another up
        // to row 3, so GetBottom gives 2 and 4 and the whole run lands on row 4.
        for (int i = 0; i < blocks.Count; ++i)
        {
            x = blocks[i].X;
            y = blocks[i].Y;
            localBottom = GetBottom(x, y - 1);

            if (bottom <= localBottom)
            {
                bottom = localBottom;
            }
        }

        for (int i = 0; i < blocks.Count; ++i)
        {
            index = 0;
            isEquality = false;
            x = blocks[i].X;
            y = blocks[i].Y;


            // Skips cells whose coordinates already appear among this pass's target cells.
            for (; index < dropEffectBlockField.Count; index++)
            {
                if (x == dropEffectBlockField[index].X && y == dropEffectBlockField[index].Y)
                {
                    isEquality = true;
                    break;
                }
            }

            if (!isEquality)
            {
                field[x, bottom].CopyBlock(field[x, y], Instantiate(field[x, y].SingleBlock, IngameManager.Instance.BlockTrans));
                field[x, bottom].SetBlockPosition(y);
                field[x, y].SetEmpty();

                // Keeps the largest fall distance for GetHoverBlocks to return.
                if (dropLength < y - bottom)
                {
                    dropLength = y - bottom;
                }

				dropEffectBlockField.Add(field[x, bottom]);
            }
        }
    }

    // Hover Blocks check
    private List<BlockField> IsHover(int x, int y)
    {
        // Collects the horizontal run of occupied cells through (x, y), wrapping at the edges, and
        // returns it only when every cell directly below the run is empty; otherwise returns null.
        // Requires y >= 1.
        List<BlockField> blocks = new List<BlockField>();
        blocks.Add(field[x, y]);

        int left = 1; // left count
        int right = 1; // right count
        int loc;
        // Adding width before the modulo keeps the index non-negative: with width 6 and x = 0, the
        // first left neighbour is column 5.
        int xLeft = (x - left + width) % width;
        bool allHovering = false;

        while (xLeft != x)
        {
            if (field[xLeft, y].IsEmpty)
            {
                break;
            }
            else
            {
                blocks.Add(field[xLeft, y]);
                left++;
                xLeft = (x - left + width) % width;
            }
        }

        int xRight = (x + right + width) % width;

        // When the left scan went all the way round, the row is full and the run already holds all
        // of it, so the right scan is skipped.
        while (xRight != x && xLeft != x)
        {
            if (field[xRight, y].IsEmpty)
            {
                break;
            }
            else
            {
                blocks.Add(field[xRight, y]);
                right++;
                xRight = (x + right + width) % width;
            }
        }

        allHovering = true;

        foreach (var block in blocks)
        {
            loc = block.Y - 1;
            if (field[block.X, loc].IsEmpty == false)
            {
                allHovering = false;
                break;
            }
        }

        if (allHovering)
        {
            return blocks;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Rows are processed from the bottom up, so lower blocks settle first and higher blocks in the
    /// same column land on them. A block whose landing row equals its own row already rests and is
    /// left in place.
    /// </summary>
    public List<BlockField> DropAllBlock()
    {
        dropAllblock.Clear();
        int bottom;
        for (int i = 0; i < height; ++i)
        {
            for (int j = 0; j < width; ++j)
            {
                if (!field[j, i].IsEmpty)
                {
                    bottom = GetBottom(j, i - 1);
                    // bottom == i (current y) then continue
                    if (bottom < 0 || bottom == i)
                    {
                        continue;
                    }
                    field[j, bottom].CopyBlock(field[j, i], Instantiate(field[j, i].SingleBlock, IngameManager.Instance.BlockTrans));
                    field[j, bottom].SetBlockPosition(i);
                    field[j, i].SetEmpty();
                    dropAllblock.Add(field[j, bottom]);
                }
            }
        }

        return dropAllblock;
    }

    /// <summary>
    /// Scans down from row y and returns the row just above the first occupied cell, or 0 when the
    /// column is empty down to the floor. Called with y = -1, the loop does not run and it returns
    /// 0.
    /// </summary>
    private int GetBottom(int x, int y)
    {
        for (; y >= 0; y--)
        {
            if (field[x, y].IsEmpty == false)
            {
                return y + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// For each matched cell, scans its column upward and records occupied cells as MatchDrop
    /// entries with a fall Length, then moves each entry down by its Length.
    /// </summary>
    public List<BlockField> GetMatchAfterDrop(Dictionary<Block.COLOR, List<MatchBlock>> matchDic)
    {
        dropEffectBlockField.Clear();
        List<MatchDrop> matchDrop = new List<MatchDrop>();
        int locationX, locationY, index, resultY;

        foreach (var block in matchDic)
        {
            for (int i = 0; i < block.Value.Count; ++i)
            {
                locationX = block.Value[i].X;
                locationY = block.Value[i].Y;

                for (int j = locationY + 1; j < height; ++j)
                {
                    if (!field[locationX, j].IsEmpty)
                    {
                        index = GetIndexMatchDropList(locationX, j, matchDrop);

                        // find same element
                        if (index >= 0)
                        {
                            // An entry met again from another matched cell in the same column
                            // grows by one when the cell Length - 1 rows below it is empty.
                            if (field[locationX, j - matchDrop[index].Length + 1].IsEmpty)
                            {
                                matchDrop[index].AddLength();
                            }
                        }
                        else if (j - 1 >= 0)
                        {
                            // A cell starts a new entry when the cell below it is empty or is
                            // itself an entry, so a stack above a gap moves together. Example:
                            // with (2,3) empty, blocks at (2,4) and (2,5) become entries of length
                            // 1 and move to rows 3 and 4.
                            if (field[locationX, j - 1].IsEmpty || GetIndexMatchDropList(locationX, j - 1, matchDrop) >= 0)
                            {
                                matchDrop.Add(new MatchDrop(locationX, j, 1));
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < matchDrop.Count; ++i)
        {
            locationX = matchDrop[i].X;
            locationY = matchDrop[i].Y;
            resultY = locationY - matchDrop[i].Length;

			field[locationX, resultY].CopyBlock(field[locationX, locationY], Instantiate(field[locationX, locationY].SingleBlock, IngameManager.Instance.BlockTrans));
            field[locationX, resultY].SetBlockPosition(locationY);
            field[locationX, locationY].SetEmpty();
            dropEffectBlockField.Add(field[locationX, resultY]);
        }

        return dropEffectBlockField;
    }

    /// <summary>
    /// Orders entries of the same column by ascending Y; entries from different columns compare as
    /// 1.
    /// </summary>
    private void SortMatchDrop(List<MatchDrop> list)
    {
        list.Sort((MatchDrop a, MatchDrop b) =>
        {
            int order = 1;

            if (a.X == b.X)
            {
                if (a.Y < b.Y)
                {
                    order = -1;
                }
                else if (a.Y == b.Y)
                {
                    order = 0;
                }
            }

            return order;
        });
    }

    /// <summary>
    /// Linear search by coordinates; returns -1 when there is no entry at that cell.
    /// </summary>
    private int GetIndexMatchDropList(int x, int y, List<MatchDrop> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].X == x && list[i].Y == y)
            {
                return i;
            }
        }

        return -1;
    }

    // change matchblock -> drop function
    public List<BlockField> GetMatchAfterBottomDrop(Dictionary<Block.COLOR, List<MatchBlock>> matchDic)
    {
        // For each column holding a match, every occupied cell from the lowest matched row upward
        // falls to the lowest free cell, bottom first, so upper cells land on lower ones.
        dropEffectBlockField.Clear();
        int locationX, locationY, resultY;
        List<MatchDrop> lowestDrop = GetLowestMatchDropList(matchDic);

        for (int i = 0; i < lowestDrop.Count; ++i)
        {
            locationX = lowestDrop[i].X;
            locationY = lowestDrop[i].Y;

            for (int j = locationY; j < height; ++j)
            {
                if (!field[locationX, j].IsEmpty)
                {
                    resultY = GetBottom(locationX, j - 1);

                    if (resultY < 0 || resultY == j)
                    {
                        continue;
                    }

					field[locationX, resultY].CopyBlock(field[locationX, j], Instantiate(field[locationX, j].SingleBlock, IngameManager.Instance.BlockTrans));
                    field[locationX, resultY].SetBlockPosition(j);
                    field[locationX, j].SetEmpty();
                    dropEffectBlockField.Add(field[locationX, resultY]);
                }
            }
        }

        return dropEffectBlockField;
    }

    /// <summary>
    /// Reduces the matches to one MatchDrop per column holding that column's lowest matched row,
    /// with Length left at 1. Example: matches at (1,4), (1,2) and (3,5) give (1,2) and (3,5).
    /// </summary>
    private List<MatchDrop> GetLowestMatchDropList(Dictionary<Block.COLOR, List<MatchBlock>> matchDic)
    {
        int locationX, locationY;
        List<MatchDrop> list = new List<MatchDrop>();
        bool isFind = false;

        foreach (var dic in matchDic)
        {
            for (int i = 0; i < dic.Value.Count; ++i)
            {
                isFind = false;
                locationX = dic.Value[i].X;
                locationY = dic.Value[i].Y;

                for (int j = 0; j < list.Count; ++j)
                {
                    if (list[j].X == locationX)
                    {
                        isFind = true;

                        if (list[j].Y >= locationY)
                        {
                            list[j].Y = locationY;
                        }
                    }
                }

                if (!isFind)
                {
                    list.Add(new MatchDrop(locationX, locationY, 1));
                }
            }
        }

        return list;
    }
	/// <summary>
	/// Given the cells of a placed piece, returns null unless at least one of them is now empty and
	/// at least one is still occupied. The occupied ones then fall to the lowest free cell in their
	/// columns.
	/// </summary>
	public List<BlockField> GetFirstDrop(List<MatchBlock> blocks)
	{
		List<BlockField> remainingBlocks = new List<BlockField>();
		List<BlockField> droppedBlocks = new List<BlockField>();
		int x;
		int y;
		bool isEmpty = false;

		for (int i = 0; i < blocks.Count; i++) 
		{
			x = blocks [i].X;
			y = blocks [i].Y;

			if (field [x, y].IsEmpty) {
				isEmpty = true;
			} else {
				remainingBlocks.Add (field [x, y]);
			}
		}

		if (isEmpty == false || remainingBlocks.Count == 0) 
		{
			return null;
		}

		// Lowest first, so when two remaining cells share a column the lower one lands before the
		// upper one falls onto it.
		remainingBlocks.Sort ((BlockField a, BlockField b) => 
		{
			int order = 1;

			if (a.Y < b.Y)
			{
				order = -1;
			}
			else if (a.Y == b.Y)
			{
				order = 0;
			}

			return order;
		});

		int bottom = 0;

		for(int i = 0 ; i < remainingBlocks.Count ; i ++)
		{
			x = remainingBlocks[i].X;
			y = remainingBlocks [i].Y;

			bottom = GetBottom(x, y - 1);

			if (bottom < 0 || bottom == y) 
			{
				continue;
			}

			field [x, bottom].CopyBlock (field [x, y], Instantiate (field [x, y].SingleBlock, IngameManager.Instance.BlockTrans));
			field [x, bottom].SetBlockPosition (y);
			field [x, y].SetEmpty ();

			droppedBlocks.Add (field [x, bottom]);
		}

		return droppedBlocks;
	}
}
