/*
 * Defines the EmptyGridText string property, reached through its single shared Instance,
 * defaulting to an empty string and listed under item\Appearance.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Gets or sets the GridEmptyGridText
    /// </summary>
    class GridEmptyGridText : Property<string>
    {
        const string PropertyName = "EmptyGridText";

        protected GridEmptyGridText() : base(PropertyName)
        {
            DefaultValue = string.Empty;
            Category = "item\\Appearance";
        }

        public static readonly GridEmptyGridText Instance = new GridEmptyGridText();
    }
}
