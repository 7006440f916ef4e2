// Stand-in for the host IDE SDK: the format of a text block (GxFormat).
namespace Artech.Genexus.Common
{
    public enum eTextBlockFormat
    {
        Normal = 0,
    }
}
