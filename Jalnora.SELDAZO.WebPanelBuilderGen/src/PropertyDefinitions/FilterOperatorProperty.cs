/*
 * Binds the shared filter-operator control-info property to ControlInfoResolverProxy.Instance and
 * exposes one static Instance for this generator.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
    {
        public static FilterOperatorProperty Instance { get; } = new FilterOperatorProperty();

        protected FilterOperatorProperty()
            : base(ControlInfoResolverProxy.Instance)
        { }
    }
}
