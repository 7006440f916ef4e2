/*
 * Declares the Confirm enum property. Its category and name are set in static fields before the
 * single instance is created.
 */
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class ConfirmProperty : LanviRa.Utils.Property<ConfirmTypeEnum>
    {
        public new static ConfirmProperty Instance { get; private set; }

        static ConfirmProperty()
        {
            // The category path uses a backslash separator.
            ConfirmCategory = "item\\Confirm";
            PropertyName = "Confirm";

            ConfirmProperty.Instance = new ConfirmProperty();
        }
    }
}
