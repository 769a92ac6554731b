/*
 * Places the falling piece held by IngameManager onto the BlockField grid and moves it.
 * StartBlockToField turns the piece's cell offsets into grid coordinates around DropPointX and the
 * drop row. CanGoDown tests the next row down, and PutCurrentBlockToField copies the cells into
 * the grid and records them as MatchBlock entries for GetCurrentDropBlock. DropImmediate only
 * switches the game state, while Dropblock, GoUpBlock and FixCurrentBlockPosition step every cell
 * of the piece.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropBlock : MonoBehaviour 
{
    private BlockField[,] field;
    private int width, height;

	/// <summary>
	/// Spawn column; Initialize sets it to the middle, so width 10 gives 5 and width 9 gives 4.
	/// </summary>
	public int DropPointX;
	/// <summary>
	/// Coordinates and colours of the cells of the last piece put on the field.
	/// </summary>
	private List<MatchBlock> droppedBlocks;

    public void Initialize(int w, int h, BlockField[,] f)
    {
		// The list must exist before ClearFirstDropBlock runs, since that method clears it.
		if (droppedBlocks == null) 
		{
			droppedBlocks = new List<MatchBlock> ();
		}

		ClearFirstDropBlock();

        width = w;
		DropPointX = width / 2; //drop blocks generate pos x

        height = h;
        field = f;
    }

    public void StartBlockToField()
    {
        if (IngameManager.Instance.CurrentBlock == null)
        {
            Util.WarningLog("Block is null..");
        }

        // Moves the piece's transform to the drop row before its cell coordinates are set.
        IngameManager.Instance.CurrentBlock.gameObject.transform.localPosition = new Vector3(0f, IngameManager.Instance.DropPointY, 0f);

        SetStartPosition();
    }

    /// <summary>
    /// Converts each cell's stored offset into field coordinates in place, so it must run once per
    /// piece; a second call would shift the cells again. Columns wrap: with width 10 and DropPointX
    /// 5, an X offset of -1 gives 4 and an offset of 5 gives 0.
    /// </summary>
    private void SetStartPosition()
    {
        int length = Util.GetBlockLength(IngameManager.Instance.CurrentBlock.BlockType);
        int locationX, locationY;

        for (int i = 0; i < length; ++i)
        {
            locationX = (IngameManager.Instance.DropBlocks.DropPointX + IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].X + width) % width;
            locationY = IngameManager.Instance.DropPointY + IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Y;
            IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].X = locationX;
            IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Y = locationY;
        }
    }

    /// <summary>
    /// False when any cell would pass below row 0 or into an occupied grid cell.
    /// </summary>
    public bool CanGoDown()
    {
        int length = Util.GetBlockLength(IngameManager.Instance.CurrentBlock.BlockType);
        int locationX;
        int locationY;

        for (int i = 0; i < length; ++i)
        {
            locationX = IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].X;
            locationY = IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Y;

            int nextY = locationY - 1;
            if (nextY < 0)
            {
                return false;
            }

            if (!field[locationX, nextY].IsEmpty)
            {
                return false;
            }
        }

        return true;
    }

	/// <summary>
	/// Returns the live list, which PutCurrentBlockToField clears and refills for the next piece.
	/// </summary>
	public List<MatchBlock> GetCurrentDropBlock()
	{
		return droppedBlocks;
	}

    public void ClearFirstDropBlock()
    {
		droppedBlocks.Clear ();
    }

    // change CurrentBlock -> Field
    public void PutCurrentBlockToField()
    {
		// Cleared first so the list holds only this piece.
		ClearFirstDropBlock ();

        int length = Util.GetBlockLength(IngameManager.Instance.CurrentBlock.BlockType);

        int locationX, locationY;
        Block.COLOR color;

        for (int i = 0; i < length; ++i)
        {
            locationX = IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].X;
            locationY = IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Y;
            color = IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].BlockColor;
            // Each grid cell gets its own new instance of the cell's block, and the piece's own
            // cell is then deactivated.
            field[locationX, locationY].PutStopBlock(IngameManager.Instance.CurrentBlock.BlockFieldInfo[i],
                Instantiate(IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].SingleBlock, IngameManager.Instance.BlockTrans));

            IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].InActiveBlock();
            droppedBlocks.Add (new MatchBlock(locationX, locationY, color));
        }
    }

    /// <summary>
    /// Ignored while input is disabled or outside DROP and SLOW_DROP, so it cannot switch any other
    /// state.
    /// </summary>
    public void DropImmediate()
    {
        if(IngameManager.Instance.StateCtrl.InputDisable)
        {
            return;
        }

        if (IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DROP || 
            IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.SLOW_DROP)
        {
            IngameManager.Instance.StateCtrl.StateChange(StateController.STATE.IMMEDIATE_DROP);
        }
    }

    public void GoUpBlock()
    {
        int length = Util.GetBlockLength(IngameManager.Instance.CurrentBlock.BlockType);

        for (int i = 0; i < length; ++i)
        {
            IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Up();
        }
    }

    public void Dropblock()
    {
        int length = Util.GetBlockLength(IngameManager.Instance.CurrentBlock.BlockType);

        for (int i = 0; i < length; ++i)
        {
            IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Drop();
        }
    }

    /// <summary>
    /// If the piece's transform is a full row or more above its lowest cell, every cell moves up
    /// one row. Example: transform at 7.2 with lowest cell row 6 gives a difference of 1.2, so the
    /// cells go up.
    /// </summary>
    public void FixCurrentBlockPosition()
    {
        float start = IngameManager.Instance.CurrentBlock.transform.localPosition.y;
        float lowest = IngameManager.Instance.CurrentBlock.BlockFieldInfo[0].Y;

        for (int i = 1; i < IngameManager.Instance.CurrentBlock.BlockFieldInfo.Count; ++i)
        {
            if (lowest > IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Y)
            {
                lowest = IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Y;
            }
        }

        if (start - lowest >= 1)
        {
            for (int i = 0; i < IngameManager.Instance.CurrentBlock.BlockFieldInfo.Count; ++i)
            {
                IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].Up();
            }
        }
    }
}
