// Stand-in for the host IDE SDK: property names and values of embedded pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class HTMLEMBPAGE
    {

        public enum Align_Enum
        {
            DEFAULT = 0,
            LEFT = 1,
            CENTER = 2,
            RIGHT = 3,
        }

        public enum ScrollBars_Enum
        {
            Auto = 0,
            Yes = 1,
            No = 2,
        }
    }
}
