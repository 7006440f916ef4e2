// Stand-in for ScintillaNET: raised when text up to Position needs styling by the container.
using System;

namespace ScintillaNET
{
    public class StyleNeededEventArgs : EventArgs
    {
        public StyleNeededEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; }
    }
}
