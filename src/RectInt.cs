using System;

// A piece's pixel bounds inside its pack cell (saved in rect.txt).
[Serializable]
public class RectInt
{
    public int X;
    public int Y;
    public int EndX;
    public int EndY;

    public int Width
    {
        get { return EndX - X; }
    }

    public int Height
    {
        get { return EndY - Y; }
    }

    public void Set(int x, int y, int endX, int endY)
    {
        X = x;
        Y = y;
        EndX = endX;
        EndY = endY;
    }
}
