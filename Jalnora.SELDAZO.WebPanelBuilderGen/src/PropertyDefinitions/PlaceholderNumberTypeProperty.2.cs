/*
 * Wraps the ControlInfo PlaceholderNumberTypeProperty in a derived type whose single object is
 * created once and exposed through an Instance that hides the inherited one.
 */
using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class PlaceholderNumberTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PlaceholderNumberTypeProperty
	{
        private static readonly PlaceholderNumberTypeProperty instance;

        public new static PlaceholderNumberTypeProperty Instance { get { return instance; } }
        static PlaceholderNumberTypeProperty() { instance = new PlaceholderNumberTypeProperty(); }

    } //End PlaceholderNumberType Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
