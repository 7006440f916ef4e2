// Stand-in for the host IDE SDK: the control type of a form field (ControlType).
namespace Artech.Genexus.Common
{
    public enum eControlType
    {
        Edit = 0,
        CHECK_BOX = 1,
        LIST_BOX = 2,
    }
}
