/*
 * Publishes one NationalModeProperty object of this derived type, created in the static
 * constructor and returned by the hiding Instance getter.
 */
using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class NationalModeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NationalModeProperty
	{
        /// <summary>
        /// Readonly, so only the static constructor can set it.
        /// </summary>
        private static readonly NationalModeProperty instance;

        public new static NationalModeProperty Instance { get { return instance; } }
        static NationalModeProperty() { instance = new NationalModeProperty(); }

    } //End NationalMode Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
