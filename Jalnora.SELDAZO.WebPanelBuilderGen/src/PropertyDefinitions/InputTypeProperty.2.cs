/*
 * Subclasses the ControlInfo InputTypeProperty only to provide one object of the derived type
 * through a hiding Instance property.
 */
using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
	{
        private static readonly InputTypeProperty instance;

        /// <summary>
        /// Reading this runs the static constructor first, so the field is already set.
        /// </summary>
        public new static InputTypeProperty Instance { get { return instance; } }
        static InputTypeProperty() { instance = new InputTypeProperty(); }

    } //End InputType Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
