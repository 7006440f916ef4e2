/*
 * Declares a single shared language-reference property keyed "IDELanguage", whose definition
 * callers can read statically through PropertyDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Language reference for the KB, stored under the key "IDELanguage".
    /// </summary>
    public class KBLanguageProperty : Property<LanguageReference>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
        /// <summary>
        /// Static initializers run before any static member is first used, so PropertyDefinition
        /// never reads Definition from a null Instance.
        /// </summary>
        public static KBLanguageProperty Instance { get; } = new KBLanguageProperty();

         private KBLanguageProperty() : base("IDELanguage", KB.IdeLanguage_DisplayName)
         {
         }
    }
}
