/*
 * Exposes a single FilterOperatorProperty built once in the static constructor, subclassing the
 * ControlInfo definition without adding behavior.
 */
using Jalnora.Common.Properties;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
	{
        private static readonly FilterOperatorProperty instance;

        /// <summary>
        /// Hides the inherited Instance for callers that name this derived type.
        /// </summary>
        public new static FilterOperatorProperty Instance { get { return instance; } }
        static FilterOperatorProperty() { instance = new FilterOperatorProperty(); }

    } //End FilterOperator Class

} //End SELDAZO.WebPanelBuilderGen.PropertyDefinitions Namespace
