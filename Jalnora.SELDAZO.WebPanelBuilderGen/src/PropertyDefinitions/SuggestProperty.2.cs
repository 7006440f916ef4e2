using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// This type is a plug-in subclass of the common Suggest property, with its own singleton and
    /// no added rules.
    /// </summary>
    public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
	{
        private static readonly SuggestProperty instance;

        /// <summary>
        /// This hides the base Instance so that the derived singleton is returned.
        /// </summary>
        public new static SuggestProperty Instance { get { return instance; } }
		static SuggestProperty() { instance = new SuggestProperty(); }

    } //End Suggest Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
