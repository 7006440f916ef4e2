// Stand-in for the host IDE SDK: property names and values of web panels.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class WBP
    {
        public const string MasterPage_DisplayName = "MasterPage";
        public const string Theme_DisplayName = "Theme";
        public const string Type_DisplayName = "Type";

        public enum Type_Enum
        {
            WebPanel = 0,
            Component = 1,
            MasterPage = 2,
            Master = 3,
        }

        /// <summary>The stored text of each Type_Enum value, in the same order.</summary>
        public static class Type_Values
        {
            public const string WebPanel = "WebPanel";
            public const string Component = "Component";
            public const string MasterPage = "MasterPage";
            public const string Master = "Master";
        }

        public enum WebUserExperience_Enum
        {
            Compatible = 0,
            Smooth = 1,
        }
    }
}
