// Stand-in for the host IDE SDK: the markup that opens and closes a multi-form web form and its layout form.
using System;

namespace Artech.Genexus.Common.Helpers
{
    public static class WebMultiForm
    {
        public static string BeginMultiForm(int version) => $"<MultiForm Version=\"{version}\">";

        public static string BeginLayoutForm(int id) => $"<LayoutForm Id=\"{id}\">";

        public static string EndLayoutForm() => "</LayoutForm>";

        public static string EndMultiForm() => "</MultiForm>";
    }
}
