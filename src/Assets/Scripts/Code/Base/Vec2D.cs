/*
 * Value-type grid coordinate where -1 in either field marks an unset position, with helpers for
 * equality, range checks and grid distance.
 */
using UnityEngine;

public struct GridPos
{
	public const int mcInvalidCol = -1;

	public const int mcInvalidRow = -1;

	public int mCol;

	public int mRow;

	public GridPos(int col, int row)
	{
		mCol = col;
		mRow = row;
	}

	public void Set(int col, int row)
	{
		mCol = col;
		mRow = row;
	}

	/// <summary>
	/// A position is valid only when neither coordinate is the -1 sentinel, so a half-set position
	/// such as [3, -1] is invalid.
	/// </summary>
	public bool IsValid()
	{
		if (mCol != mcInvalidCol)
		{
			return mRow != mcInvalidRow;
		}
		return false;
	}

	public void Invalidate()
	{
		mCol = mcInvalidCol;
		mRow = mcInvalidRow;
	}

	public bool Equals(GridPos other)
	{
		if (mCol == other.mCol)
		{
			return mRow == other.mRow;
		}
		return false;
	}

	public bool Equals(int checkCol, int checkRow)
	{
		if (mCol == checkCol)
		{
			return mRow == checkRow;
		}
		return false;
	}

	public bool InRange(int colMin, int colMax, int rowMin, int rowMax)
	{
		if (!LbUtil.INRANGE(mCol, colMin, colMax))
		{
			return false;
		}
		if (!LbUtil.INRANGE(mRow, rowMin, rowMax))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sums the absolute column and row differences: from [1, 2] to [4, 0] this gives 3 + 2 = 5.
	/// </summary>
	public int ManhattanDistance(GridPos otherGPos)
	{
		return Mathf.Abs(mCol - otherGPos.mCol) + Mathf.Abs(mRow - otherGPos.mRow);
	}

	public override string ToString()
	{
		return $"[{mCol}, {mRow}]";
	}
}
