// Stand-in for the host IDE SDK: line helpers for source text.
namespace Artech.Common.Helpers.Strings
{
    public static class Indentation
    {
        public static string[] SplitLines(this string text) => (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.None);
    }
}
