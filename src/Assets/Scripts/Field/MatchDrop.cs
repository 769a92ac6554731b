/// <summary>
/// Records a run's start cell and length; AddLength extends it by one.
/// </summary>
public class MatchDrop
{
    public int X;
    public int Y;
    public int Length;

    public MatchDrop(int x, int y, int len)
    {
        X = x;
        Y = y;
        Length = len;
    }

    public void AddLength()
    {
        ++Length;
    }
}
