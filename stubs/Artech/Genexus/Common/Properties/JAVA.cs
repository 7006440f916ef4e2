// Stand-in for the host IDE SDK: property names of the Java generator.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class JAVA
    {
        public const string AfterConnect_DisplayName = "AfterConnect";
        public const string BeforeCommit_DisplayName = "BeforeCommit";
    }
}
