/*
 * Defines a single shared boolean property under the key "GeneratePanelTitles", which callers
 * reach either as Instance or through its static PropertyDefinition.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    /// <summary>
    /// Boolean property; panels get titles by default.
    /// </summary>
    public class GeneratePanelTitlesProperty : Property<bool>
    {
        /// <summary>
        /// Created once by the static initializer; the private constructor means no other instance
        /// is built.
        /// </summary>
        public static GeneratePanelTitlesProperty Instance { get; } = new GeneratePanelTitlesProperty();

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        private GeneratePanelTitlesProperty() : base("GeneratePanelTitles", "Generate Panel Titles")
        {
            this.Description = "Add title to panels";
            this.DefaultValue = true;
        }
    }
}
