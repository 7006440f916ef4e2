// Stand-in for the host IDE SDK: property names and values of the C# generator.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class CSHARP
    {
        public const string DeployToCloud_DisplayName = "DeployToCloud";

        public enum DeployToCloud_Enum
        {
            No = 0,
            Yes = 1,
        }
    }
}
