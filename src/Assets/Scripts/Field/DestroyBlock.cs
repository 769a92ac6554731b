/*
 * Empties cells of a shared BlockField grid indexed [x, y], and Initialize must run first to store
 * the grid and its size. A single cell, a whole row or the whole grid is cleared through SetEmpty,
 * and cells that are already empty are skipped. ActiveDestroyEffect only switches a cube's
 * particle on and its object off.
 */
using UnityEngine;

public class DestroyBlock : MonoBehaviour 
{
    private int width;
    private int height;
    private BlockField[,] field;

    public void Initialize(int w, int h, BlockField[,] f)
    {
        width = w;
        height = h;
        field = f;
    }

	public void ActiveDestroyEffect(int x , int y)
	{
		if (field [x, y].IsEmpty) 
		{
			return;
		}
		field[x, y].SingleBlock.GetComponent<Cube>().BlowParticle.SetActive(true);
		field[x, y].SingleBlock.GetComponent<Cube>().CubeObj.SetActive(false);
	}

    public void DestroyBlockAction(MatchBlock matchBlock)
    {
        // Unlike the coordinate overload, this calls SetEmpty without checking IsEmpty first.
        field[matchBlock.X, matchBlock.Y].SetEmpty();
    }

    public void DestroyBlockAction(int x, int y)
    {
        if (field[x, y].IsEmpty)
        {
            return;
        }

        field[x, y].SetEmpty();
    }

    public void DestroyLine(MatchBlock match)
    {
        int locationY = match.Y;

        // Only the match's Y row is swept across every column; its X is ignored.
        for (int i = 0; i < width; ++i)
        {
            if (!field[i, locationY].IsEmpty)
            {
                field[i, locationY].SetEmpty();
            }
        }
    }

	public void DestroyAllBlock()
	{
		for (int i = 0; i < height; ++i)
		{
			for (int j = 0; j < width; ++j)
			{
				if (!field[j, i].IsEmpty)
				{
					field[j, i].SetEmpty();
				}
			}
		}
	}
}
