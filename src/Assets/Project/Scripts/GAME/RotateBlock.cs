/*
 * Handles left and right rotation requests for the falling piece on a field whose columns wrap
 * around. RotateLeft and RotateRight ask CanRotate whether the move is allowed and store the
 * direction in LeftRotate. Depending on the current state, they then move the state machine to a
 * rotate state or call RotateBlockForce. RotateDropBlock later applies the stored direction by
 * shifting DropPointX and every cell of the current block by the same wrapped column offset.
 */
using UnityEngine;

public class RotateBlock : MonoBehaviour
{

	/// <summary>
	/// Number of columns CanRotate checks for collisions in the chosen direction.
	/// </summary>
	public int RotateLength;

	int width;
	int height;
	BlockField[,] field;


	public bool LeftRotate { get; private set; }

	/// <summary>
	/// Copied from AngleValue at Initialize, so later changes to AngleValue are not seen here.
	/// </summary>
	public float RotateValue { get; private set; }

	public void Initialize( int w , int h , BlockField[,] f )
	{
		width = w;
		height = h;
		field = f;
		RotateValue = IngameManager.Instance.AngleValue;
	}

	public void RotateLeft()
	{
		if( !CanRotate( true ,RotateLength ) )
			return;

		LeftRotate = true;

		// Falling states become their rotate counterparts. The busy states in the next branches
		// keep running, and the rotation is forced through RotateBlockForce instead, with true
		// only for WARNING_ATTACKED and PUSH_UP. Every state that CanRotate accepts is handled by
		// one of these branches.
		if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DROP )
		{
			IngameManager.Instance.StateCtrl.StateChange( StateController.STATE.ROTATE );
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.SLOW_DROP )
		{
			IngameManager.Instance.StateCtrl.StateChange( StateController.STATE.SLOW_ROTATE );
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DESTROY ||
			IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.AFTER_DROP ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.ATTACK ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.COLOR_CHANGE ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DESTROY_COLOR_CHANGE_AFTER )
		{
			IngameManager.Instance.StateCtrl.RotateBlockForce( false );
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.WARNING_ATTACKED ||
				IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.PUSH_UP )
		{
			IngameManager.Instance.StateCtrl.RotateBlockForce( true );
		}

	}

	public void RotateRight()
	{
		if( !CanRotate( false ,RotateLength) )
			return;

		LeftRotate = false;

		// Same state handling as RotateLeft; only the value of LeftRotate differs.
		if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DROP )
		{
			IngameManager.Instance.StateCtrl.StateChange( StateController.STATE.ROTATE );
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.SLOW_DROP )
		{
			IngameManager.Instance.StateCtrl.StateChange( StateController.STATE.SLOW_ROTATE );
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DESTROY ||
            IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.AFTER_DROP ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.ATTACK ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.COLOR_CHANGE ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DESTROY_COLOR_CHANGE_AFTER )
		{
			IngameManager.Instance.StateCtrl.RotateBlockForce( false );
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.WARNING_ATTACKED ||
				IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.PUSH_UP )
		{
			IngameManager.Instance.StateCtrl.RotateBlockForce( true );
		}


	}

	public void RotateDropBlock( int length = 1 )
	{
		// Left moves columns by +length, right by -length.
		int offset = LeftRotate ? length : -1 * length;
		// Adding width keeps the operand non-negative, since C# % keeps the sign of the dividend;
		// with width 8, moving right from column 0 gives (0 - 1 + 8) % 8 = 7, and moving left from
		// 7 gives 0. This holds only while length is at most width.
		IngameManager.Instance.DropBlocks.DropPointX = ( IngameManager.Instance.DropBlocks.DropPointX + offset + width ) % width;

		int checkerX;
		for( int i = 0 ; i<IngameManager.Instance.CurrentBlock.BlockFieldInfo.Count ; ++i )
		{
			checkerX = ( IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].X + offset + width ) % width;
			IngameManager.Instance.CurrentBlock.BlockFieldInfo[i].X = checkerX;
		}
	}

	public float GetRotateSpeed()
	{
        // Scales the manager's RotationSpeed by ten, so 3 gives 30.
        return IngameManager.Instance.RotationSpeed * 10.0f;
    }

	bool CanRotate( bool isLeft , int length)
	{
		if( IngameManager.Instance.StateCtrl.InputDisable )
			return false;

		// In these states rotation is accepted without any collision check.
		if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DESTROY ||
            IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.AFTER_DROP ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.ATTACK ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.COLOR_CHANGE ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DESTROY_COLOR_CHANGE_AFTER ||
		   IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.PUSH_UP )
		{
			return true;
		}
		else if( IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.DROP ||
				IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.SLOW_DROP ||
				IngameManager.Instance.StateCtrl.CurrentState == StateController.STATE.WARNING_ATTACKED )
		{

		}
		else
		{
			return false;
		}
		// Only DROP, SLOW_DROP and WARNING_ATTACKED reach this scan; direction +1 matches the left
		// offset used by RotateDropBlock.
		int direction = isLeft ? 1 : -1;

		int tempX , tempY;
		int offsetX;
		// Checks each of the piece's cells against every column from 1 to length steps away, so
		// any blocked cell along the path stops the rotation, not only one at the end; the loop
		// bound comes from the block type, not from BlockFieldInfo.Count.
		for( int j = 0 ; j<Util.GetBlockLength( IngameManager.Instance.CurrentBlock.BlockType ); ++j )
		{
			for( int i = 1 ; i <= length ; ++i )
			{
				offsetX = direction * i;

                tempX = IngameManager.Instance.CurrentBlock.BlockFieldInfo[j].X;
                tempY = IngameManager.Instance.CurrentBlock.BlockFieldInfo[j].Y;

                // Same wrap as RotateDropBlock; with width 8, a cell at column 7 rotating left by
                // 1 is checked at column 0.
                if ( !field[(tempX + offsetX + width) % width , tempY].IsEmpty )
				    return false;
				
			}
			
		}

		return true;
	}
}
