/*
 * Holds one grid cell of a falling piece or of the board: column X, row Y, color, the cube object
 * shown for it, and flags for emptiness and match checking. The placement methods attach a cube
 * and mark the cell filled. SetEmpty destroys the cube and resets the cell, and FixPosition snaps
 * the cube's world height to the row number.
 */
using UnityEngine;

public class BlockField
{
    public int X;
    public int Y;
    public Block.COLOR BlockColor;
    public GameObject SingleBlock;
    /// <summary>
    /// New cells count as empty. No constructor changes this; only the fill methods clear it.
    /// </summary>
    public bool IsEmpty = true;
    public bool MatchChecked;

    public BlockField()
    {
        X = 0;
        Y = 0;
        BlockColor = Block.COLOR.NONE;
        SingleBlock = null;
    }

    public BlockField(int x, int y)
    {
        X = x;
        Y = y;
        BlockColor = Block.COLOR.NONE;
        SingleBlock = null;
    }

    public BlockField(int x, int y, Block.COLOR col)
    {
        X = x;
        Y = y;
        BlockColor = col;
        SingleBlock = null;
    }

    /// <summary>
    /// Destroys the cube, if any, and returns the cell to its empty, unchecked state.
    /// </summary>
    public void SetEmpty()
    {
        if (SingleBlock != null)
        {
            SingleBlock.SetActive(false);
            GameObject.Destroy(SingleBlock);
        }
        BlockColor = Block.COLOR.NONE;
        SingleBlock = null;
        IsEmpty = true;
        MatchChecked = false;
    }

    public void InActiveBlock()
    {
        if (SingleBlock != null)
        {
            SingleBlock.SetActive(false);
        }
    }

    public void Up()
    {
        ++Y;
    }

    /// <summary>
    /// Moves down one row but never below row 0.
    /// </summary>
    public void Drop()
    {
        --Y;
        if (Y < 0)
        {
            Y = 0;
        }
    }

    public void SetBlockPosition(float currY)
    {
        Vector3 fieldUp = SingleBlock.transform.position;
        fieldUp.y = currY;

        SingleBlock.transform.position = fieldUp;
    }

    /// <summary>
    /// Marks the cell filled with the other cell's color without attaching a cube object.
    /// </summary>
    public void CloneBlockInfo(BlockField field)
    {
        BlockColor = field.BlockColor;
        IsEmpty = false;
    }

    public void CopyBlock(BlockField field, GameObject singleBlock)
    {
        SingleBlock = singleBlock;
        SingleBlock.SetActive(true);
        SingleBlock.transform.localPosition = new Vector3(0.0f, Y, 0.0f);
        SingleBlock.transform.eulerAngles = singleBlock.transform.eulerAngles;
        BlockColor = field.BlockColor;
        SingleBlock.name = "[" + X.ToString() + ", " + Y.ToString() + "] " + BlockColor.ToString();
        IsEmpty = false;
    }

    /// <summary>
    /// Takes the world X and Z of the falling cube and uses Y as world height. It subtracts the
    /// floor's current rotation so the cube keeps its orientation relative to the floor. A null
    /// cube leaves the cell unchanged.
    /// </summary>
    public void PutStopBlock(BlockField dropBlock, GameObject singleBlock)
    {
        if (singleBlock == null)
        {
            return;
        }

        SingleBlock = singleBlock;
        SingleBlock.SetActive(true);
        Vector3 setPos = dropBlock.SingleBlock.transform.position;
        setPos.y = Y;
        SingleBlock.transform.position = setPos;
        Vector3 setEulerAngle = singleBlock.transform.eulerAngles - IngameManager.Instance.FloorTrans.eulerAngles;
        SingleBlock.name = "[" + IngameManager.Instance.BlockDropTotalCount + "] [" + X.ToString() + ", " + Y.ToString() + "] " + dropBlock.BlockColor.ToString();
        SingleBlock.transform.eulerAngles = setEulerAngle;
        BlockColor = dropBlock.BlockColor;
        IsEmpty = false;
    }

    /// <summary>
    /// Treats one world unit as one row. A cell with no cube is emptied. Otherwise the cube's world
    /// y is set to Y, after logging a warning if the two differ.
    /// </summary>
    public void FixPosition()
    {
        if (SingleBlock == null)
        {
            SetEmpty();
            return;
        }

        Vector3 currPos = SingleBlock.transform.position;

        if (currPos.y != Y)
        {
            Util.WarningLog("Block Position and Y value is not match: [" + X + ", " + Y + "]");
        }

        currPos.y = Y;
        SingleBlock.transform.position = currPos;
    }
}
