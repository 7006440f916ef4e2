// Stand-in for the host IDE SDK: number formatting for generated text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers.Strings
{
    public static class Format
    {
        public static string FormatInteger(int value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
