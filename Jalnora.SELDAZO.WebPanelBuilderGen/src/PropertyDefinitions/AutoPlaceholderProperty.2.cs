/*
 * Provides one shared object of a subclass of the ControlInfo AutoPlaceholderProperty, built by
 * the static constructor and read through Instance.
 */
using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class AutoPlaceholderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AutoPlaceholderProperty
	{
        private static readonly AutoPlaceholderProperty instance;

        /// <summary>
        /// Hides the inherited Instance, so only callers naming this type get this object.
        /// </summary>
        public new static AutoPlaceholderProperty Instance { get { return instance; } }
        static AutoPlaceholderProperty() { instance = new AutoPlaceholderProperty(); }

    } //End AutoPlaceholder Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
