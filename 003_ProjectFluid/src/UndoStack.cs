using Microsoft.Xna.Framework;


namespace ProjectFluid
{
	public delegate void UndoDelegate();
	/// <summary>
	/// Pairs an undo action with the time at which it was recorded.
	/// </summary>
	struct UndoStackEntry
	{
		public float time;
		public UndoDelegate op;
	}
}
