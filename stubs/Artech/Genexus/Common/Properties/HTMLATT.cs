// Stand-in for the host IDE SDK: property names of HTML attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class HTMLATT
    {
        public const string ControlName_DisplayName = "ControlName";
        public const string Values_DisplayName = "Values";
    }
}
