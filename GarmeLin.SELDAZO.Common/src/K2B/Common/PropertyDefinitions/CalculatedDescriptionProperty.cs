/*
 * Exposes the shared calculated-description property as a singleton bound to the Description
 * property key.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
    {
        static public CalculatedDescriptionProperty Instance { get; } = new CalculatedDescriptionProperty();

        private CalculatedDescriptionProperty() : base(LanviRa.Utils.PropertyKeys.Description)
        {

        }
    }
}
