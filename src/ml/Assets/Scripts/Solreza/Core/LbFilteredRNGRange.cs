using System;

//---------------------------------------------------------------------------
// Filters a random source so that the same value does not come out twice in
// a row (as long as the source can give something else).
//---------------------------------------------------------------------------
public class LbFilteredRNGRange
{
	public const int	mcMaxRetries = 8;

	protected Func<int>	mSource;
	protected bool		mHasLast;
	protected int		mLast;

	public LbFilteredRNGRange() {}

	public void SetCurrentRNGMethodology<T>(LbRNGShuffleBag<T> bag)
	{
		mSource = () => Convert.ToInt32(bag.NextItem());
		mHasLast = false;
	}

	public int Next()
	{
		if (mSource == null)
			return 0;

		int value = mSource();
		for (int retry = 0; mHasLast && value == mLast && retry < mcMaxRetries; retry++)
			value = mSource();

		mLast = value;
		mHasLast = true;
		return value;
	}
}
