// Stand-in for ScintillaNET: a selected range of the text.
namespace ScintillaNET
{
    public class Selection
    {
        internal Selection(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; }
        public int End { get; }
    }
}
