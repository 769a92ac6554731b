/*
 * Builds one falling piece from a type and a set of colored cubes, and lays the cubes out on a
 * board where each column is shown as a rotation about the vertical axis. Create picks the type:
 * an attack block when a queued attack in IngameManager is ready, otherwise a stick type chosen by
 * chance. It then fills BlockFieldInfo with empty cells, colors them, instantiates one cube prefab
 * per cell and positions the cubes. CloneBlock copies only the type and cells, while
 * CloneNextBlock also builds and positions cubes for a preview copy. A cell's X is a column offset
 * and its Y is a row, and cube counts come from Util.GetBlockLength(BlockType).
 */
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour
{
    /// <summary>
    /// Order matters here. InstancingBlock indexes the BlockObj prefab array by a color's numeric
    /// value, so BlockObj must list its prefabs in this same order. SetBlockColor also casts a
    /// random index within the shuffled color list's range back to this enum.
    /// </summary>
    public enum COLOR
    {
        RED,
        YELLOW,
        BLUE,
        GREEN,
        BLACK,
        STONE,
        NONE
    };

    public enum TYPE
    {
        ///////////////////////
        // 1-1. Basic   
        LEFT_TOP,
        RIGHT_TOP,
        LEFT_BOTTOM,
        RIGHT_BOTTOM,
        H_STICK,
        BOX,

        ///////////////////////
        // 1-2. Basic Rare
        H_LONGSTICK,
        SHORT_STICK,
        LONG_STICK,
        STICK,

        ///////////////////////
        // 2. Special
        UP_CENTER,
        DOWN_CENTER,
        LEFT_CETER,
        RIGHT_CENTER,
        CROSS,

        ///////////////////////
        // ETC
        NONE,

        ///////////////////////
        // Attack Block
        ATTACK_BLOCK_ONE,
        ATTACK_BLOCK_TWO,
        ATTACK_BLOCK_THREE
    }

    public TYPE BlockType { get; private set; }
    public List<BlockField> BlockFieldInfo { get; private set; }
    /// <summary>
    /// Cube prefabs, one per COLOR value at the matching index. Each instance is parented to this
    /// block's transform.
    /// </summary>
    public GameObject[] BlockObj;

    /// <summary>
    /// Copies the type and each cell's column, row and color from another block into new BlockField
    /// entries. No cube objects are created, so SingleBlock stays null on every copied cell. The
    /// source must hold at least GetBlockLength(BlockType) cells.
    /// </summary>
    public void CloneBlock(Block block)
    {
        BlockType = block.BlockType;

        if (BlockFieldInfo == null)
        {
            BlockFieldInfo = new List<BlockField>();
        }
        BlockFieldInfo.Clear();

        int x, y;
        COLOR col;
        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            x = block.BlockFieldInfo[i].X;
            y = block.BlockFieldInfo[i].Y;
            col = block.BlockFieldInfo[i].BlockColor;
            BlockFieldInfo.Add(new BlockField(x, y, col));
        }
    }

    /// <summary>
    /// Makes the same copy as CloneBlock, then builds visible cubes for it. InstancingBlock must
    /// run before SetBlockPosition because positioning writes to each cell's SingleBlock.
    /// SetBlockPosition then recomputes the layout from the type, and for attack types it picks new
    /// random columns.
    /// </summary>
    public void CloneNextBlock(Block block)
    {
        BlockType = block.BlockType;

        if (BlockFieldInfo == null)
        {
            BlockFieldInfo = new List<BlockField>();
        }
        BlockFieldInfo.Clear();

        int x, y;
        COLOR col;
        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            x = block.BlockFieldInfo[i].X;
            y = block.BlockFieldInfo[i].Y;
            col = block.BlockFieldInfo[i].BlockColor;
            BlockFieldInfo.Add(new BlockField(x, y, col));
        }

        InstancingBlock();
        SetBlockPosition();
    }

    /// <summary>
    /// Places the preview piece for the next-block camera and turns it 35 degrees about the
    /// vertical axis. The piece is lowered by half a unit per cube beyond the first so taller
    /// pieces stay centered; for example, a 3-cube piece gets y = -0.5*3 + 0.5 = -1.0.
    /// </summary>
    public void SetNextBlockCameraPos()
    {
        transform.localPosition = new Vector3(1.2f, (-0.5f * (Util.GetBlockLength(BlockType))) + 0.5f, 0.0f);
        transform.localEulerAngles = new Vector3(0.0f, 35f, 0.0f);
    }

    /// <summary>
    /// Decides the type, then runs a fixed build order: empty cells, colors, cube objects,
    /// positions. stoneMix lets the mission controller decide whether one cell becomes stone this
    /// turn. mustNormal suppresses attack blocks even when one is ready.
    /// </summary>
    public void Create(bool stoneMix = false, bool mustNormal = false)
    {
        bool attackBlock = false;
        bool stoneMode = false;

        List<AttackAction> attackInfoList = IngameManager.Instance.AtkCtrl.AttackInfoList;
        // Scans queued attacks in order. Each attack-block entry overwrites BlockType, and the
        // first one with AttackGo set wins and stops the scan. If none is ready, attackBlock stays
        // false and the normal selection below replaces whatever type was written here.
        for (int i = 0; i < attackInfoList.Count; i++)
        {
            if (attackInfoList[i].Type == AttackAction.TYPE.ATTACK_BLOCK_ONE)
            {
                BlockType = TYPE.ATTACK_BLOCK_ONE;
                if (attackInfoList[i].AttackGo)
                {
                    attackBlock = true;
                    break;
                }
            }
            else if (attackInfoList[i].Type == AttackAction.TYPE.ATTACK_BLOCK_TWO)
            {
                BlockType = TYPE.ATTACK_BLOCK_TWO;
                if (attackInfoList[i].AttackGo) {
                    attackBlock = true;
                    break;
                }
            }
            else if (attackInfoList[i].Type == AttackAction.TYPE.ATTACK_BLOCK_THREE)
            {
                BlockType = TYPE.ATTACK_BLOCK_THREE;
                if (attackInfoList[i].AttackGo) {
                    attackBlock = true;
                    break;
                }
            }
        }

        if (mustNormal)
        {
            attackBlock = false;
        }

        if (!attackBlock)
        {
            // Random.Range with ints excludes the upper bound, so ratio runs 0..99 and
            // DifferentBlockAppear acts as a percentage. For example, at 20 a piece is SHORT_STICK
            // 20% x 65% = 13% of the time, LONG_STICK 7% and STICK 80%.
            int ratio = Random.Range(0, 100);
            if (ratio < IngameManager.Instance.DifferentBlockAppear)
            {
                ratio = Random.Range(0, 100);
                if (ratio < 65) { BlockType = TYPE.SHORT_STICK; }
                else { BlockType = TYPE.LONG_STICK; }
            }
            else
            {
                BlockType = TYPE.STICK;
            }
        }
        
        
        transform.name = BlockType.ToString();

        // Cells start with COLOR.NONE and no cube. This list must be filled first because
        // SetBlockColor needs the cells to exist and InstancingBlock needs their colors to pick
        // prefabs.
        BlockFieldInfo = new List<BlockField>();
        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            BlockFieldInfo.Add(new BlockField());
        }

        if (stoneMix)
        {
            stoneMode = IngameManager.Instance.missionCtrl.isStoneMixTurn();
        }
        SetBlockColor(stoneMode);
        InstancingBlock();
        SetBlockPosition();
    }

    /// <summary>
    /// Dispatches to a layout routine by type. Every routine relies on InstancingBlock having
    /// already set SingleBlock on each cell, and only AttackBlockSet uses random columns.
    /// </summary>
    void SetBlockPosition()
    {
        switch (BlockType)
        {
            case TYPE.UP_CENTER:
            case TYPE.DOWN_CENTER:
            case TYPE.CROSS:
                SpecialBlockPositionSet();
                break;

            case TYPE.BOX:
            case TYPE.H_LONGSTICK:
                BoxAndLongStickPositionSet();
                break;

            case TYPE.ATTACK_BLOCK_ONE:
            case TYPE.ATTACK_BLOCK_TWO:
            case TYPE.ATTACK_BLOCK_THREE:
                AttackBlockSet();
                break;

            default:
                BaseBlockPositionSet();
                break;
        }
    }

    /// <summary>
    /// Lays out cnt rows (1, 2 or 3 by type), each holding GetBlockLength(ATTACK_BLOCK_ONE) cubes
    /// at columns chosen by Util.GetRandomPointX across the board width. The index j +
    /// i*blockLength keeps each row's cubes contiguous; with a row length of 2, row 1 uses cells 2
    /// and 3. The attack type's length must therefore cover cnt * blockLength cells.
    /// </summary>
    void AttackBlockSet()
    {
        float angle = IngameManager.Instance.AngleValue;
        int offset = Random.Range(1, 3);

        int cnt = 0;
        int blockLength = Util.GetBlockLength(TYPE.ATTACK_BLOCK_ONE);

        if (BlockType == TYPE.ATTACK_BLOCK_ONE) { cnt = 1; }
        else if (BlockType == TYPE.ATTACK_BLOCK_TWO) { cnt = 2; }
        else if (BlockType == TYPE.ATTACK_BLOCK_THREE) { cnt = 3; }

        for (int i = 0; i < cnt; i++)
        {
            List<int> xPos = Util.GetRandomPointX(blockLength, IngameManager.Instance.Width);
            for (int j = 0; j < xPos.Count; j++)
            {
                BlockFieldInfo[j + (i * blockLength)].X = xPos[j];
                BlockFieldInfo[j + (i * blockLength)].Y = i;
        
                // A column is shown by rotating the cube about the vertical axis by -X*AngleValue
                // degrees rather than by moving it. The row is set as local height.
                BlockFieldInfo[j + (i * blockLength)].SingleBlock.transform.eulerAngles = new Vector3(0.0f, (-1) * xPos[j] * angle, 0.0f);
                BlockFieldInfo[j + (i * blockLength)].SingleBlock.transform.localPosition = new Vector3(0.0f, BlockFieldInfo[j + (i * blockLength)].Y, 0.0f);
            }
        }
    }

    /// <summary>
    /// Handles the remaining types. H_STICK places its cubes side by side at X = i-1 on row 0.
    /// Every other type first stacks its cubes in column 0 with Y = i. The plain stick types stop
    /// there, while the corner and side types then move their last cube to a neighbouring column.
    /// </summary>
    void BaseBlockPositionSet()
    {
        float angle = IngameManager.Instance.AngleValue;
        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            if (BlockType == TYPE.H_STICK) 
            {
                BlockFieldInfo[i].X = -1 + i;
                BlockFieldInfo[i].Y = 0;

                if (BlockFieldInfo[i].X != 0)
                {
                    // The center cube (X = 0) keeps the zero rotation set by InstancingBlock. The
                    // others turn by -(i-1)*angle, which is the same -X*angle rule used elsewhere.
                    BlockFieldInfo[i].SingleBlock.transform.eulerAngles = new Vector3(0.0f, (-1) * (i - 1) * angle, 0.0f);
                }
                BlockFieldInfo[i].SingleBlock.transform.localPosition = Vector3.zero;
            }
            else
            {
                BlockFieldInfo[i].X = 0;
                BlockFieldInfo[i].Y = i;
                BlockFieldInfo[i].SingleBlock.transform.localPosition = new Vector3(0.0f, i, 0.0f);
            }
        }

        if (BlockType == TYPE.STICK || BlockType == TYPE.LONG_STICK || BlockType == TYPE.H_STICK || BlockType == TYPE.SHORT_STICK)
        {
            return;
        }

        // setX and setY give the last cube's column and row. LEFT variants use column -1 and RIGHT
        // variants column 1 with the angle negated, so the rotation is again -setX*angle. TOP and
        // side-center variants sit on row 1 and BOTTOM on row 0. For example, a three-cube
        // LEFT_TOP ends as (0,0), (0,1), with the last cube moved from (0,2) to (-1,1).
        int setX = 0;
        int setY = 0;

        switch (BlockType)
        {
            case TYPE.LEFT_TOP:
                setX = -1;
                setY = 1;
                break;
            
            case TYPE.RIGHT_TOP:
                setX = 1;
                setY = 1;
                angle *= (-1);
                break;

            case TYPE.LEFT_CETER:
                setX = -1;
                setY = 1;
                break;

            case TYPE.RIGHT_CENTER:
                setX = 1;
                setY = 1;
                angle *= (-1);
                break;

            case TYPE.LEFT_BOTTOM:
                setX = -1;
                setY = 0;
                break;

            case TYPE.RIGHT_BOTTOM:
                setX = 1;
                setY = 0;
                angle *= (-1);
                break;
        }

        BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].SingleBlock.transform.localPosition = new Vector3(0.0f, setY, 0.0f);
        BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].SingleBlock.transform.eulerAngles = new Vector3(0.0f, angle, 0.0f);
        BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].X = setX;
        BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].Y = setY;
    }

    /// <summary>
    /// H_LONGSTICK lines its cubes up at X = i-1 (for four cubes: -1, 0, 1, 2) and leaves Y
    /// unchanged. BOX fills two columns, two rows high: cells 0 and 1 go in column 0, and cells 2
    /// and 3 go in column -1 rotated by +angle, which equals -X*angle.
    /// </summary>
    void BoxAndLongStickPositionSet()
    {
        float angle = IngameManager.Instance.AngleValue;
        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            if (BlockType == TYPE.H_LONGSTICK)
            {
                BlockFieldInfo[i].X = i - 1;
                BlockFieldInfo[i].SingleBlock.transform.localPosition = Vector3.zero;

                if (BlockFieldInfo[i].X != 0)
                {
                    BlockFieldInfo[i].SingleBlock.transform.eulerAngles = new Vector3(0.0f, (-1) * (i - 1) * angle, 0.0f);
                }
            }
            else
            {
                BlockFieldInfo[i].X = i < 2 ? 0 : -1;
                BlockFieldInfo[i].Y = i % 2;
                BlockFieldInfo[i].SingleBlock.transform.localPosition = new Vector3(0.0f, BlockFieldInfo[i].Y, 0.0f);
                BlockFieldInfo[i].SingleBlock.transform.eulerAngles = new Vector3(0.0f, i >= 2 ? angle : 0.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// UP_CENTER and DOWN_CENTER start as a horizontal row at X = i-1 on row 0 or 1, then move the
    /// last cube to column 0 on the other row. With four cubes, UP_CENTER ends with cubes at -1, 0
    /// and 1 on row 0 and one at (0,1). CROSS starts as a vertical column at X = 0, then moves its
    /// last two cubes out to columns 1 and -1 on row 1.
    /// </summary>
    void SpecialBlockPositionSet()
    {
        int setX = 0;
        int setY = 0;
        float angle = IngameManager.Instance.AngleValue;

        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            if (BlockType != TYPE.CROSS)
            {
                BlockFieldInfo[i].X = i - 1;
                BlockFieldInfo[i].Y = BlockType == TYPE.UP_CENTER ? 0 : 1;
                BlockFieldInfo[i].SingleBlock.transform.localPosition = new Vector3(0.0f, BlockFieldInfo[i].Y, 0.0f);

                if (BlockFieldInfo[i].X != 0)
                {
                    BlockFieldInfo[i].SingleBlock.transform.eulerAngles = new Vector3(0.0f, (-1) * (i - 1) * angle, 0.0f);
                }
            }
            else
            {
                BlockFieldInfo[i].X = 0;
                BlockFieldInfo[i].Y = i;
                BlockFieldInfo[i].SingleBlock.transform.localPosition = new Vector3(0.0f, i, 0.0f);
            }
        }

        switch (BlockType)
        {
            case TYPE.CROSS:
                setX = 1;
                setY = 1;
                break;

            case TYPE.UP_CENTER:
                setX = 0;
                setY = 1;
                break;

            case TYPE.DOWN_CENTER:
                setX = 0;
                setY = 0;
                break;
        }

        if (BlockType == TYPE.CROSS)
        {
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].SingleBlock.transform.localPosition = new Vector3(0.0f, setY, 0.0f);
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].SingleBlock.transform.eulerAngles = new Vector3(0.0f, (-1) * setX * angle, 0.0f);
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].X = setX;
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].Y = setY;

            setX = -1;
            setY = 1;

            BlockFieldInfo[Util.GetBlockLength(BlockType) - 2].SingleBlock.transform.localPosition = new Vector3(0.0f, setY, 0.0f);
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 2].SingleBlock.transform.eulerAngles = new Vector3(0.0f, (-1) * setX * angle, 0.0f);
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 2].X = setX;
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 2].Y = setY;
        }
        else
        {
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].SingleBlock.transform.localPosition = new Vector3(0.0f, setY, 0.0f);
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].SingleBlock.transform.eulerAngles = new Vector3(0.0f, setX * angle, 0.0f);
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].X = setX;
            BlockFieldInfo[Util.GetBlockLength(BlockType) - 1].Y = setY;
        }
    }

    /// <summary>
    /// Spawns one cube per cell from the prefab matching its color, parented to this block. Each
    /// cube is reset to the local origin, zero rotation and unit scale so the layout routines apply
    /// offsets from a known start. Cubes are named by cell index.
    /// </summary>
    private void InstancingBlock()
    {
        GameObject blockObj = null;

        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            blockObj = Instantiate(BlockObj[(int)BlockFieldInfo[i].BlockColor], transform);
            blockObj.transform.localScale = Vector3.one;
            blockObj.transform.localPosition = Vector3.zero;
            blockObj.transform.eulerAngles = Vector3.zero;
            blockObj.name = i.ToString();
            BlockFieldInfo[i].SingleBlock = blockObj;
        }
    }

    /// <summary>
    /// Colors cells in order from one shuffled color list. The last cell has a 30% chance (ratio
    /// 0..2 out of 0..9) to instead take a random index within that list's range, cast to COLOR.
    /// Attack types are all STONE. In BlockColorSeparateMode, stone mixing is skipped entirely.
    /// </summary>
    void SetBlockColor(bool stoneMix)
    {
        List<COLOR> shuffledCol = null;
        int totalCount = Util.GetBlockLength(BlockType);
        shuffledCol = IngameManager.Instance.ShuffleColor();

        for (int i = 0; i < Util.GetBlockLength(BlockType); i++)
        {
            if (IngameManager.Instance.BlockColorSeparateMode)
            {
                if (BlockType == TYPE.ATTACK_BLOCK_ONE || BlockType == TYPE.ATTACK_BLOCK_TWO || BlockType == TYPE.ATTACK_BLOCK_THREE)
                {
                    BlockFieldInfo[i].BlockColor = COLOR.STONE;
                    continue;
                }

                if (i < (Util.GetBlockLength(BlockType) - 1))
                {
                    BlockFieldInfo[i].BlockColor = shuffledCol[i];
                }
                else
                {
                    int ratio = Random.Range(0, 10);
                    if (ratio < 3)
                    {
                        BlockFieldInfo[i].BlockColor = (COLOR)Random.Range(0, shuffledCol.Count);
                    }
                    else
                    {
                        BlockFieldInfo[i].BlockColor = shuffledCol[i];
                    }
                }
                continue;
            }

            if (BlockType == TYPE.ATTACK_BLOCK_ONE || BlockType == TYPE.ATTACK_BLOCK_TWO || BlockType == TYPE.ATTACK_BLOCK_THREE)
            {
                BlockFieldInfo[i].BlockColor = COLOR.STONE;
                continue;
            }

            // Turns exactly one cell to stone, each cell equally likely. The chance is
            // 1/totalCount, and totalCount drops by one on each miss. With three cells the odds
            // are 1/3, then 2/3 x 1/2 = 1/3, and the last cell is certain because Random.Range(0,
            // 1) returns 0. stoneMix is then cleared so no other cell turns to stone.
            if (stoneMix)
            {
                if (Random.Range(0, totalCount) == 0)
                {
                    BlockFieldInfo[i].BlockColor = COLOR.STONE;
                    stoneMix = false;
                    continue;
                }
                totalCount--;
            }

            if (i < (Util.GetBlockLength(BlockType) - 1))
            {
                BlockFieldInfo[i].BlockColor = shuffledCol[i];
            }
            else
            {
                int ratio = Random.Range(0, 10);
                if (ratio < 3)
                {
                    BlockFieldInfo[i].BlockColor = (COLOR)Random.Range(0, shuffledCol.Count);
                }
                else
                {
                    BlockFieldInfo[i].BlockColor = shuffledCol[i];
                }
            }
        }
    }
}
