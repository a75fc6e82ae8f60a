//---------------------------------------------------------------------------
// A path search over the edges of LbGraphNodes.
//---------------------------------------------------------------------------
public abstract class LbSearchBase<T> where T : LbGraphNode
{
	// Fills the solution with the path from source to destination (both included). False when there is none.
	public abstract bool FindPath(T source, T destination, ref LbSearchSolution<T> solution);
}
