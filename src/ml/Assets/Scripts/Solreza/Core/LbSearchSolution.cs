using System.Collections.Generic;

//---------------------------------------------------------------------------
// A path found by a search: the start node on top, the goal at the bottom.
//---------------------------------------------------------------------------
public class LbSearchSolution<T>
{
	public Stack<T>		mStack;

	public LbSearchSolution() : this(16) {}
	public LbSearchSolution(int capacity)
	{
		mStack = new Stack<T>(capacity);
	}

	public int Count
	{
		get { return mStack.Count; }
	}

	public T Peek()
	{
		return mStack.Peek();
	}

	public T Pop()
	{
		return mStack.Pop();
	}

	public void Clear()
	{
		mStack.Clear();
	}
}
