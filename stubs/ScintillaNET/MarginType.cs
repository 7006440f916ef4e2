// Stand-in for ScintillaNET: what a margin shows.
namespace ScintillaNET
{
    public enum MarginType
    {
        Symbol = 0,
        Number = 1
    }
}
