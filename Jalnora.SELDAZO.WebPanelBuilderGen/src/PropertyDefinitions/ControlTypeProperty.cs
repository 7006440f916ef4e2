/*
 * Gives this assembly one shared ControlTypeProperty derived from the ControlInfo version; the
 * class is internal, and its Instance is set once by the static constructor.
 */
using Artech.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
	{
        private static readonly ControlTypeProperty instance;

        public new static ControlTypeProperty Instance { get { return instance; } }
        static ControlTypeProperty() { instance = new ControlTypeProperty(); }

    } //End ControlType Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
