namespace LanviRa.Utils
{
	public class TokenPosition
	{
		public static readonly TokenPosition Empty = new TokenPosition();

		public readonly int Line;
		public readonly int Column;
		/// <summary>
		/// Writable because a variable token moves it past the '&amp;'.
		/// </summary>
		public  int StartIndex;
		public readonly int StopIndex;

		/// <summary>
		/// Column becomes 1 here, because the public constructor adds one.
		/// </summary>
		private TokenPosition() : this(0,0,0,0){}

		public TokenPosition(int line, int column, int startIndex, int stopIndex)
		{
			Line = line;
			Column = column + 1;	//ANTLR counts columns starting from 0, we'll start from 1 to stay in sync with GeneXus ErrViewer click
			StartIndex = startIndex;
			StopIndex = stopIndex;
		}
	}
}
