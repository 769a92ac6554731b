/*
 * Finds groups of three or more same-colored, orthogonally connected blocks on a grid whose
 * columns wrap around horizontally, and buckets them by color. CheckMatchBlock resets all
 * per-check state, flood-fills from every non-empty, non-stone cell through CheckSide, filters
 * each group through AddToMatchDic, then sorts each color's list by column and then row. Unless
 * the check runs with noBlowBlock set, a group of four or more is parked in blowReserveList
 * instead of the dictionary. The caller reads that reserve through GetColorChangeStartBlock and
 * uses GetChangedColorBlocks to pick random cells to recolor. Initialize must run first, because
 * it stores the grid and creates the reused collections.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchLogic : MonoBehaviour
{
    /// <summary>
    /// Grid size: x indexes columns 0..width-1 and y indexes rows 0..height-1.
    /// </summary>
    int width;
    int height;

    /// <summary>
    /// The caller's grid, held by reference; this class writes the MatchChecked flag on its cells
    /// while flood-filling.
    /// </summary>
    BlockField[ , ] field;

    /// <summary>
    /// Cells of the group being flood-filled from the current start cell; cleared before each
    /// start.
    /// </summary>
    List<MatchBlock> matchCheckList;
    /// <summary>
    /// One list per color. CheckMatchBlock returns this same instance, so its contents are wiped by
    /// the next check.
    /// </summary>
    Dictionary<Block.COLOR, List<MatchBlock>> matchDic = null;

    /// <summary>
    /// Holds at most one group of four or more at a time. A new group of equal or larger size
    /// pushes the held group into matchDic, and a smaller new group is not stored.
    /// </summary>
    List<MatchBlock> blowReserveList = null;

    /// <summary>
    /// Counts only cells added to matchDic during the last check; cells still in the reserve are
    /// not included.
    /// </summary>
    int totalDestroyBlockCount = 0;

    bool noBlowBlocks = false;

    /// <summary>
    /// These flags and counters are set only by LineAndAllDestroyCheck and cleared by
    /// ClearMatchInfos.
    /// </summary>
    public bool CanDestroyAll { get; private set; } = false;
    public bool CanDestroyDouble { get; private set; } = false;
    public bool CanDestroyLine { get; private set; } = false;

    public Block.COLOR LineDestroyColor { get; private set; }

    public int OneLineCount { get; private set; } = 0;
    public int DoubleLineCount { get; private set; } = 0;

    /// <summary>
    /// The collections are created only on the first call. Later calls replace the grid and its
    /// size but keep the same list instances.
    /// </summary>
    public void Initialize( int w, int h, BlockField[ , ] f )
    {
        width = w;
        height = h;
        field = f;

        if( matchDic == null )
        {
            matchDic = new Dictionary<Block.COLOR, List<MatchBlock>>();

            // Keys are the enum values 0 to 5. Looking up any other color in matchDic throws
            // KeyNotFoundException.
            for( int i = 0; i < 6; ++i )
            {
                matchDic.Add( ( Block.COLOR )i , new List<MatchBlock>() );
            }
        }

        if( matchCheckList == null )
        {
            matchCheckList = new List<MatchBlock>();
        }

        if( blowReserveList == null )
        {
            blowReserveList = new List<MatchBlock>();
        }
    }

    /// <summary>
    /// Resets every result from the previous check, including the visited flags on the grid, so a
    /// new check starts from a blank state.
    /// </summary>
    public void ClearMatchInfos()
    {
        foreach( KeyValuePair< Block.COLOR , List<MatchBlock>> pair in matchDic )
        {
            pair.Value.Clear();
        }

        CanDestroyAll = false;
        CanDestroyDouble = false;
        CanDestroyLine = false;

        OneLineCount = 0;
        DoubleLineCount = 0;

        totalDestroyBlockCount = 0;

        blowReserveList.Clear();
        matchCheckList.Clear();

        ResetMatchCheck();
        LineDestroyColor = Block.COLOR.NONE;
    }

    void ResetMatchCheck()
    {
        for( int y = 0; y < height; ++y )
        {
            for( int x = 0; x < width; ++x )
            {
                field[ x , y ].MatchChecked = false;
            }
        }
    }

    /// <summary>
    /// The steps must run in this order: clear, store the mode, scan, sort. The returned dictionary
    /// is the live field, not a copy.
    /// </summary>
    public Dictionary<Block.COLOR , List<MatchBlock>> CheckMatchBlock( bool noBlowBlock = false )
    {
        ClearMatchInfos();

        noBlowBlocks = noBlowBlock;

        CheckAllMatchBlock();

        SortMatchDic();

        return matchDic;
    }

    /// <summary>
    /// Every cell is used as a start, so a group is found again from each of its cells.
    /// AddToMatchDic rejects these repeats by checking whether the cells are already stored.
    /// </summary>
    void CheckAllMatchBlock()
    {
        Block.COLOR col;

        MatchBlock match = null;

        for( int y = 0; y < height; ++y )
        {
            for( int x = 0; x < width; ++x )
            {
                match = null;

                if( field[ x , y ].IsEmpty )
                {
                    continue;
                }

                if( field[ x , y ].BlockColor == Block.COLOR.STONE )
                {
                    continue;
                }

                col = field[ x , y ].BlockColor;

                // Marks the start cell so that CheckSide does not add it back as its own
                // neighbour.
                field[ x , y ].MatchChecked = true;

                matchCheckList.Clear();

                match = new MatchBlock( x , y , col );
                matchCheckList.Add( match );

                CheckSide( x , y , field[ x , y ].BlockColor , match );

                AddToMatchDic( matchCheckList );

                // Clears the visited flags after each start so the next start sees an unvisited
                // grid. This makes each start cost a full width-by-height pass.
                ResetMatchCheck();
            }
        }
    }

    void SortMatchDic()
    {
        foreach( KeyValuePair< Block.COLOR , List<MatchBlock> > pair in matchDic )
        {
            // Orders cells by ascending X, then ascending Y, and returns 0 only for the same cell.
            // Example: (1,3) against (2,0) gives -1, and (2,1) against (2,4) gives -1.
            pair.Value.Sort( ( a , b ) =>
            {
                int result = a.X < b.X ? -1 : 1;

                if( a.X == b.X )
                {
                    if( a.Y < b.Y )
                    {
                        result = -1;
                    }

                    else if( a.Y == b.Y )
                    {
                        result = 0;
                    }
                }

                return result;
            } );
        }
    }

    bool IsAlreadyInMatchDic( int x , int y , Block.COLOR col )
    {
        for( int i = 0; i < matchDic[ col ].Count; ++i )
        {
            if( matchDic[ col ][ i ].X == x && matchDic[ col ][ i ].Y == y )
            {
                return true;
            }
        }

        return false;
    }
    
    bool IsAlreadyInBlowColorList( int x , int y )
    {
        for( int i = 0; i < blowReserveList.Count; ++i )
        {
            if( blowReserveList[ i ].X == x && blowReserveList[ i ].Y == y )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Drops groups under three cells, and any group whose cell is already in matchDic or, in blow
    /// mode, in the reserve. Example: a three-cell group found from (0,0) is stored, so the same
    /// group found again from (1,0) is rejected at its first cell.
    /// </summary>
    void AddToMatchDic( List<MatchBlock> list )
    {
        if( list.Count < 3 )
        {
            return;
        }

        for( int i = 0; i < list.Count; ++i )
        {
            if( IsAlreadyInMatchDic( list[ i ].X , list[ i ].Y , list[ i ].Color ) )
            {
                return;
            }

            if( !noBlowBlocks )
            {
                if( IsAlreadyInBlowColorList( list[ i ].X , list[ i ].Y ) )
                {
                    return;
                }
            }
        }

        int minY = 0;
        MatchBlock checkBlock = null;

        checkBlock = list[ 0 ];

        for( int i = 0; i < list.Count; ++i )
        {
            if( list[ i ].Y <= minY )
            {
                minY = list[ i ].Y;
                checkBlock = list[ i ];
            }
        }

        if( !noBlowBlocks )
        {
            // A group of exactly three goes straight into matchDic, is counted, and is reported to
            // mission control as a single group.
            if( list.Count == 3 )
            {
                matchDic[list[0].Color].AddRange(list);
                totalDestroyBlockCount += list.Count;
                IngameManager.Instance.missionCtrl.DestOneShotMissionCheck(list);
            }
            else if(list.Count > 3)
            {
                // Example: if the reserve holds 4 cells and a 5-cell group arrives, the 4 are
                // moved into matchDic and counted, and the reserve becomes the 5. If the reserve
                // holds 5 and a 4-cell group arrives, the new group is neither stored nor counted.
                IngameManager.Instance.missionCtrl.DestOneShotMissionCheck(list);
                if (blowReserveList.Count == 0)
                {
                    blowReserveList.AddRange(list);
                }
                else if (blowReserveList.Count <= list.Count)
                {
                    matchDic[blowReserveList[0].Color].AddRange(blowReserveList);
                    totalDestroyBlockCount += blowReserveList.Count;

                    blowReserveList.Clear();
                    blowReserveList.AddRange(list);
                }

            }
        }
        else
        {
            // With blow blocks off, every group of three or more is stored and counted, and
            // mission control is not called.
            if (list.Count >= 3)
            {
                matchDic[list[0].Color].AddRange(list);
                totalDestroyBlockCount += list.Count;
            }
        }
    }

    /// <summary>
    /// A recursive depth-first fill. Each matching, unvisited neighbour is marked, linked into the
    /// MatchBlock tree and added to matchCheckList before any recursion, so no cell is added twice.
    /// Recursion depth can grow to the group's size.
    /// </summary>
    void CheckSide( int x , int y , Block.COLOR col , MatchBlock match )
    {
        // Columns wrap and rows do not. Example: with width 7, x = 0 gives left = 6, and x = 6
        // gives right = 0.
        int left = ( x - 1 + width ) % width;
        int right = ( x + 1 + width ) % width;

        int up = y + 1;
        int down = y - 1;

        bool besideLeft = false;
        bool besideRight = false;
        bool besideUp = false;
        bool besideDown = false;

        if( IsNewSameBlock( left , y , col ) )
        {
            field[ left , y ].MatchChecked = true;

            match.Left = new MatchBlock( left , y , col );
            matchCheckList.Add( match.Left );

            besideLeft = true;
        }

        if( IsNewSameBlock( right , y , col ) )
        {
            match.Right = new MatchBlock( right , y , col );

            field[ right , y ].MatchChecked = true;

            matchCheckList.Add( match.Right );

            besideRight = true;
        }

        if( up < height )
        {
            if( IsNewSameBlock( x , up , col ) )
            {
                match.Top = new MatchBlock( x , up , col );

                field[ x , up ].MatchChecked = true;

                matchCheckList.Add( match.Top );

                besideUp = true;
            }
        }

        if( down >= 0 )
        {
            if( IsNewSameBlock( x , down , col ) )
            {
                match.Bottom = new MatchBlock( x , down , col );

                matchCheckList.Add( match.Bottom );

                field[ x , down ].MatchChecked = true;

                besideDown = true;
            }
        }

        // The recursion runs only after all four neighbours are marked, so a branch cannot reclaim
        // a sibling's cell.
        if( besideLeft )
        {
            CheckSide( left , y , col , match.Left );
        }

        if( besideRight )
        {
            CheckSide( right , y , col , match.Right );
        }

        if( besideUp )
        {
            CheckSide( x , up , col , match.Top );
        }

        if( besideDown )
        {
            CheckSide( x , down , col , match.Bottom );
        }
    }

    /// <summary>
    /// Returns true only for a cell of the wanted color that this fill has not visited yet.
    /// </summary>
    bool IsNewSameBlock( int x , int y , Block.COLOR col )
    {
        if( y < 0 || y > height )
        {
            return false;
        }

        if( !IsSameColor( x , y , col ) )
        {
            return false;
        }

        if( field[ x , y ].MatchChecked )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Empty cells and cells with color NONE never count as a match, whatever color is asked for.
    /// </summary>
    bool IsSameColor( int x , int y , Block.COLOR col )
    {
        if( field[ x , y ].IsEmpty || field[ x , y ].BlockColor == Block.COLOR.NONE || field[ x , y ].BlockColor != col )
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Returns the live reserve list. ResetBlowColorBlocks clears this same instance.
    /// </summary>
    public List<MatchBlock> GetColorChangeStartBlock()
    {
        return blowReserveList;
    }

    public void ResetBlowColorBlocks()
    {
        blowReserveList.Clear();
    }

    public int GetTotalDestroyCount()
    {
        return totalDestroyBlockCount;
    }

    public List<int> GetAllClearScoreList()
    {
        return null;
    }

    public List<int> GetLineClearScoreList()
    {
        return null;
    }

    public List<int> GetLineDoubleScoreList()
    {
        return null;
    }

    /// <summary>
    /// Returns 2 if any double-line clear was recorded, otherwise 1 if any single-line clear was
    /// recorded, otherwise 0.
    /// </summary>
    public int GetLineClearCount()
    {
        int returnValue = 0;

        if( DoubleLineCount > 0 )
        {
            returnValue = 2;
        }

        else if( OneLineCount > 0 )
        {
            returnValue = 1;
        }

        return returnValue;
    }

    /// <summary>
    /// The thresholds are tested from highest to lowest, so only one outcome is recorded per call.
    /// The single-line case needs val to be exactly equal to DestroyLineCount, not greater.
    /// </summary>
    void LineAndAllDestroyCheck( int val , MatchBlock block )
    {
        if( val >= IngameManager.Instance.DestroyAllCount )
        {
            LineDestroyColor = block.Color;
            CanDestroyAll = true;
        }

        else if( val >= IngameManager.Instance.DestroyDoubleLine )
        {
            CanDestroyDouble = true;
            DoubleLineCount++;

            LineDestroyColor = block.Color;
        }

        else if( val == IngameManager.Instance.DestroyLineCount )
        {
            CanDestroyLine = true;
            OneLineCount++;

            LineDestroyColor = block.Color;
        }
    }

    /// <summary>
    /// Collects the non-empty cells of rows 0 up to GetLineClearCount()-1, keyed by row. CheckSide
    /// treats row 0 as the bottom, since "up" is y + 1.
    /// </summary>
    public Dictionary<int , List<MatchBlock>> GetLineDestroyBlocks()
    {
        Dictionary<int , List<MatchBlock>> lineDic = new Dictionary<int , List<MatchBlock>>();

        int lineCount = GetLineClearCount();

        for( int i = 0; i < lineCount; ++i )
        {
            lineDic.Add( i , new List<MatchBlock>() );

            for( int j = 0; j < width; ++j )
            {
                if( !field[ j , i ].IsEmpty )
                {
                    lineDic[ i ].Add( new MatchBlock( j , i , field[ j , i ].BlockColor ) );
                }
            }
        }

        return lineDic;
    }

    /// <summary>
    /// Candidates are non-empty cells whose color differs from the first drop block's color, that
    /// are not drop blocks, and that are not in any stored group of three or more. dropBlocks must
    /// hold at least one element.
    /// </summary>
    public List<MatchBlock> GetChangedColorBlocks( int matchCount )
    {
        List<MatchBlock> blocks = new List<MatchBlock>();
        List<MatchBlock> result = new List<MatchBlock>();

        List<MatchBlock> dropBlocks = IngameManager.Instance.DropBlocks.GetCurrentDropBlock();

        List<MatchBlock> blowBlock = blowReserveList;

        bool blockExist = false;

        for( int i = 0; i < width; i++ )
        {
            for( int j = 0; j < height; j++ )
            {
                if( !field[ i , j ].IsEmpty )
                {
                    blockExist = false;

                    // A cell that already has the drop color would not change, so it is not a
                    // candidate.
                    if( field[ i , j ].BlockColor == dropBlocks[ 0 ].Color )
                        continue;

                    // 드랍된 블록들 체크
                    for( int k = 0; k < dropBlocks.Count; ++k )
                    {
                        if( dropBlocks[ k ].X == i && dropBlocks[ k ].Y == j )
                        {
                            blockExist = true;
                            break;
                        }
                    }

                    foreach( KeyValuePair< Block.COLOR , List<MatchBlock> > pair in matchDic )
                    {
                        if( pair.Value.Count >= 3 )
                        {
                            for( int k = 0; k < pair.Value.Count; ++k )
                            {
                                if( pair.Value[ k ].X == i && pair.Value[ k ].Y == j )
                                {
                                    blockExist = true;
                                    break;
                                }
                            }
                        }
                    }

                    if( !blockExist )
                    {
                        blocks.Add( new MatchBlock( i , j , field[ i , j ].BlockColor ) );
                    }
                }
            }
        }

        if( blocks.Count <= 0 )
            Util.DebugLog( "No Color Change Block exist.." );

        if( blocks.Count > 0 )
        {        
            int changeCnt = 0;
            
            // Example: with 20 candidates and a ratio of 0.25, changeCnt is 5. A matchCount other
            // than 4, 5 or 6 leaves it at 0 before the clamp.
            if( matchCount == 4 )
                changeCnt = Util.RoundToInt( blocks.Count * IngameManager.Instance.FourMatchColorChange );
            else if( matchCount == 5 )
                changeCnt = Util.RoundToInt( blocks.Count * IngameManager.Instance.FiveMatchColorChange );
            else if( matchCount == 6 )
                changeCnt = Util.RoundToInt( blocks.Count * IngameManager.Instance.SixMatchColorChange );
            
            // At least one cell is always chosen when any candidate exists.
            changeCnt = Mathf.Max( 1 , changeCnt );

            int rand = 0;

            for( ; changeCnt > 0; --changeCnt )
            {
                // Draws again until it hits a cell not yet picked, so the result holds distinct
                // positions.
                do
                {
                    rand = Random.Range( 0 , blocks.Count );
                } while( IsAlreadyInlineDestroyBlockList( blocks[ rand ].X , blocks[ rand ].Y , result ) );
                result.Add( new MatchBlock( blocks[ rand ].X , blocks[ rand ].Y , blocks[ rand ].Color ) );

            }
        }

        // With zero or one candidate, the function returns before the reserve filter, so a lone
        // pick is kept even if it sits in the reserve.
        if( blocks.Count <= 1 )
            return result;

        // Walks backward so that RemoveAt does not shift elements that have not been checked yet.
        for( int i = result.Count - 1; i >= 0; --i )
        {
            for( int j = 0; j < blowBlock.Count; ++j )
            {
                if( blowBlock[ j ].X == result[ i ].X && blowBlock[ j ].Y == result[ i ].Y )
                {
                    result.RemoveAt( i );
                    break;
                }                
            }
        }
        

        return result;
    }

    bool IsAlreadyInlineDestroyBlockList( int x , int y , List<MatchBlock> list )
    {
        for( int i = 0; i < list.Count; ++i )
        {
            if( list[ i ].X == x && list[ i ].Y == y )
            {
                return true;
            }
        }

        return false;
    }
}
