// Stand-in for the host IDE SDK: the markup that opens and closes a section (div) of a web form.
using System;
using System.Text;

namespace Artech.Genexus.Common.Helpers
{
    public static class WebForm
    {
        public static string BeginSection() => BeginSection("", "");

        public static string BeginSection(string controlName, string themeClass)
        {
            var sb = new StringBuilder("<div");
            if (!string.IsNullOrEmpty(controlName))
                sb.AppendFormat(" id=\"{0}\"", controlName);
            if (!string.IsNullOrEmpty(themeClass))
                sb.AppendFormat(" class=\"{0}\"", themeClass);
            return sb.Append(">").ToString();
        }

        public static string EndSection() => "</div>";
    }
}
