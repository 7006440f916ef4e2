// Stand-in for ScintillaNET: a margin beside the text.
namespace ScintillaNET
{
    public class Margin
    {
        public MarginType Type { get; set; }
        public int Width { get; set; }
        public uint Mask { get; set; }
    }
}
