/*
 * Defines the boolean AutoGrow property for text blocks, false by default, listed under
 * item\Appearance and reached through its single shared Instance.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Gets or sets the TextblockAutoGrowProperty
    /// </summary>
    class TextblockAutoGrowProperty : Property<bool>
    {
        const string PropertyName = "AutoGrow";

        protected TextblockAutoGrowProperty() : base(PropertyName)
        {
            DefaultValue = false;
            Category = "item\\Appearance";
        }

        public static readonly TextblockAutoGrowProperty Instance = new TextblockAutoGrowProperty();
    }
}
