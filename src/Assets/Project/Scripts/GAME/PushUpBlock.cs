/*
 * Moves the shared BlockField grid upward and fills the bottom row with stone blocks. PushUpField
 * shifts each occupied cell up by a given number of rows: it clones the cell's object into the
 * target cell and then empties the source. AddBottomLine builds a stone block for every column of
 * row 0 and turns each block to its column's place around the floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class PushUpBlock : MonoBehaviour
{

	int width;
	int height;
	BlockField[,] field;

	public void Initialize( int w , int h , BlockField[,] f )
	{
		field = f;
		width = w;
		height = h;
	}

	public void PushUpField( int val )
	{
		// Walks from the top row down so each source row is read before anything is written into
		// it; with height 10 and val 2, row 7 goes to 9 and row 0 goes to 2, and rows 0 and 1 end
		// up empty wherever they held blocks.
		for( int i = height - 1 ; i >= val ; --i )
		{
			for( int j = 0 ; j < width ; ++j )
			{
				if( !field[j,i-val].IsEmpty )
				{
					field[j,i].CopyBlock( field[j,i-val] ,Instantiate( field[j,i-val].SingleBlock , IngameManager.Instance.BlockTrans ) );
					field[j,i-val].SetEmpty();
				}
			}

		}

	}

	public void AddBottomLine( List<MatchBlock> bList )
	{
		Block block = IngameManager.Instance.CurrentBlock;

		GameObject obj = null;
		int x,y;
		Block.COLOR color = Block.COLOR.STONE;

		for( int i = 0 ; i<width ; ++i)
		{
            BlockField f = new BlockField();
            obj = null;
            x = i;
            y = 0;

            f.X = x;
            f.Y = y;
            f.IsEmpty = false;
            f.MatchChecked = false;
            f.BlockColor = color;

			obj = Instantiate( block.BlockObj[(int)color] , IngameManager.Instance.BlockTrans );
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			// Each column is turned by its offset from DropPointX; with AngleValue 10, DropPointX
			// 2 and column 3, the Y angle is -50 before the floor's angles are added.
			obj.transform.localEulerAngles = new Vector3( 0 , - ( i + IngameManager.Instance.DropBlocks.DropPointX ) * IngameManager.Instance.AngleValue , 0 );
			obj.transform.localEulerAngles += IngameManager.Instance.FloorTrans.eulerAngles;

			// Row 0 is written with CopyBlock whatever it held before.
			field[i,0].CopyBlock( f , obj);

			if( field[i,0].SingleBlock.GetComponent<Animator>() != null )
			{
				field[i,0].SingleBlock.GetComponent<Animator>().enabled = true;
			}
		}
	}


}
