// Stand-in for the host IDE SDK: property names and values of procedures.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class PRC
    {
        public const string CallProtocol_DisplayName = "CallProtocol";
        public const string CommitOnExit_DisplayName = "CommitOnExit";
        public const string MainProgram_DisplayName = "MainProgram";

        public enum CallProtocol_Enum
        {
            Internal = 0,
            HTTP = 1,
            CommandLine = 2,
            SOAP = 3,
            REST = 4,
        }

        public enum CommitOnExit_Enum
        {
            Yes = 0,
            No = 1,
        }
    }
}
