// Stand-in for the host IDE SDK: the stored values of a grid's scroll bar property (HTMLSFL: the web grid's properties).
namespace Artech.Genexus.Common.Properties.HTMLSFL
{
    public static class ScrollBar
    {
        public const string Form = "Form";
    }
}
