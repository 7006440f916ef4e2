// Stand-in for the host IDE SDK: whether an edit control autocompletes (EditAutocomplete).
namespace Artech.Genexus.Common
{
    public enum eAutocomplete
    {
        No = 0,
    }
}
