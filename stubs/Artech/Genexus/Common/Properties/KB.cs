// Stand-in for the host IDE SDK: property names of knowledge bases.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Properties
{
    public static partial class KB
    {
        public const string IdeLanguage_DisplayName = "IdeLanguage";

        public const string WebMaximumEditLength = "WEB_MAXIMUM_EDIT_LENGTH";
        public const string KbLanguage = "KBLanguage";

        /// <summary>The knowledge base's language (None when not set).</summary>
        public static LanguageReference GetKbLanguage(IPropertyBag kbProperties) => kbProperties?.GetPropertyValue(KbLanguage) as LanguageReference ?? LanguageReference.None;

        /// <summary>The longest edit control of web forms; 80 unless the knowledge base says otherwise.</summary>
        public static int GetWebMaximumEditLength(IPropertyBag kbProperties)
        {
            object value = kbProperties?.GetPropertyValue(WebMaximumEditLength);
            return value == null ? 80 : Convert.ToInt32(value);
        }
    }
}
