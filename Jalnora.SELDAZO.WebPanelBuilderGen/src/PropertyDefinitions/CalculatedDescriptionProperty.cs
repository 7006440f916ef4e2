/*
 * Gives this generator module its own calculated description property, created once in the static
 * constructor.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
    {
        /// <summary>
        /// The new keyword hides the base Instance, so code typed against the base class still
        /// reads the base singleton.
        /// </summary>
        public new static CalculatedDescriptionProperty Instance { get; private set; }

        static CalculatedDescriptionProperty()
        {
            CalculatedDescriptionProperty.Instance = new CalculatedDescriptionProperty();
        }
    }
}
