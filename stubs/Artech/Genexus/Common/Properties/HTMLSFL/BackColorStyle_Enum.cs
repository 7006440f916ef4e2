// Stand-in for the host IDE SDK: the back color styles of a grid (HTMLSFL: the web grid's properties).
namespace Artech.Genexus.Common.Properties.HTMLSFL
{
    public enum BackColorStyle_Enum
    {
        White,
        Report,
        RedHeaderSilverLines,
        BackColorOddLines,
    }
}
