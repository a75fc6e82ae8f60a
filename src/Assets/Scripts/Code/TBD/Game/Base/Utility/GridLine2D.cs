/// <summary>
/// Steps through grid cells on an integer Bresenham line, and First must run before Next: First
/// stores the deltas and step signs and returns the start. Each Next moves one cell on the longer
/// axis, and one on the shorter axis too when the error passes the longer delta; once the end is
/// reached, the next call returns an invalidated position. For example, (col,row) (0,0) to (3,1)
/// yields (1,0), (2,1), (3,1).
/// </summary>
public class GridLine2D
{
	protected GridPos mCurrent;

	protected GridPos mEnd;

	protected int dX;

	protected int incX;

	protected int dY;

	protected int incY;

	protected int c;

	protected int M;

	protected int D;

	public GridLine2D()
	{
		mCurrent.Invalidate();
		mEnd.Invalidate();
	}

	public GridPos First(GridPos start, GridPos end)
	{
		mCurrent = start;
		mEnd = end;
		dX = end.mCol - start.mCol;
		incX = 1;
		if (dX < 0)
		{
			incX = -1;
			dX = -dX;
		}
		dY = end.mRow - start.mRow;
		incY = 1;
		if (dY < 0)
		{
			incY = -1;
			dY = -dY;
		}
		D = 0;
		if (dY < dX)
		{
			c = 2 * dX;
			M = 2 * dY;
		}
		else
		{
			c = 2 * dY;
			M = 2 * dX;
		}
		return mCurrent;
	}

	public GridPos Next()
	{
		if (mCurrent.Equals(mEnd))
		{
			mCurrent.Invalidate();
			return mCurrent;
		}
		if (dY < dX)
		{
			mCurrent.mCol += incX;
			D += M;
			if (D > dX)
			{
				mCurrent.mRow += incY;
				D -= c;
			}
		}
		else
		{
			mCurrent.mRow += incY;
			D += M;
			if (D > dY)
			{
				mCurrent.mCol += incX;
				D -= c;
			}
		}
		return mCurrent;
	}
}
