// Stand-in for ScintillaNET: the symbol drawn for a marker.
namespace ScintillaNET
{
    public enum MarkerSymbol
    {
        Circle = 0,
        Empty = 5
    }
}
