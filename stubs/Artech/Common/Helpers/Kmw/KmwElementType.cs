// Stand-in for the host IDE SDK: how a value is written in an export file.
namespace Artech.Common.Helpers.Kmw
{
    public enum KmwElementType
    {
        Element,
        CData,
    }
}
