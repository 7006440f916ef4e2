// Stand-in for the host IDE SDK: the control type of a form field (ControlType).
namespace Artech.Genexus.Common
{
    public enum eControlType
    {
        Edit = 0,
    }
}
