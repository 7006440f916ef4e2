// Stand-in for the host IDE SDK: the input type of an edit control (InputType).
namespace Artech.Genexus.Common
{
    public enum eInputType
    {
        TEXT = 0,
    }
}
