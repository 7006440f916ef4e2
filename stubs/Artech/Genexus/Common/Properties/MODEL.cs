// Stand-in for the host IDE SDK: property names and values of models.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class MODEL
    {
        public const string DefaultMasterPage_DisplayName = "DefaultMasterPage";
        public const string DefaultWebFormEditor_DisplayName = "DefaultWebFormEditor";
        public const string TranslationType_DisplayName = "TranslationType";
        public const string WebFormDefaults_DisplayName = "WebFormDefaults";

        public enum DefaultWebFormEditor_Enum
        {
            Classic_Editor = 0,
            Responsive_Editor = 1,
            Framework = 2,
        }

        /// <summary>The stored text of each DefaultWebFormEditor_Enum value, in the same order.</summary>
        public static class DefaultWebFormEditor_Values
        {
            public const string Classic_Editor = "Classic_Editor";
            public const string Responsive_Editor = "Responsive_Editor";
        }

        public enum WebFormDefaults_Enum
        {
            Responsive = 0,
            Previous_Versions_Compatible = 1,
            PreviousVersionsCompatible = 2,
            ResponsiveWebDesign = 3,
        }

        public enum WebUserExperience_Enum
        {
            Compatible = 0,
            Mobile = 1,
            Smooth = 2,
        }
    }
}
