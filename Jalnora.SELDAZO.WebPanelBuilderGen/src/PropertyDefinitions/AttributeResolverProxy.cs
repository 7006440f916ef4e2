/*
 * Answers control-info property questions by inspecting the designer tree around the
 * ControlInfoNode that owns a property bag. ControlInfoResolverProxy is a stateless singleton
 * passed to the control-info property definitions, which call back into it for context such as
 * collection, filter, typed source, suggest and data source settings. ControlTypeProperty is built
 * with that proxy, and the proxy in turn reads the control type through
 * ControlTypeProperty.Instance, so both share one pair of singletons.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class ControlInfoResolverProxy : IControlInfoResolverProxy
    {
        /// <summary>
        /// True only when the owning ControlInfoNode sits directly under a VariableNode marked as a
        /// collection; a missing owner node or any other parent yields false.
        /// </summary>
        public bool IsInCollectionContext(IPropertyBag properties) => ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties)?.Parent is VariableNode node ? node.IsCollection : false;
        /// <summary>
        /// The owner node is dereferenced without a null check, so the bag must belong to a
        /// ControlInfoNode.
        /// </summary>
        public bool IsInFilterContext(IPropertyBag properties) =>  ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).IsInsideParentType<FiltersNode>();
        /// <summary>
        /// Returns the TypeInfo of the parent attribute, variable or SDT variable node, tested in
        /// that order; any other parent gives null.
        /// </summary>
        public ITypedObject GetBasedOn(IPropertyBag properties)
        {
            var node = ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);
            var parentNode = node.Parent;

            if (parentNode is AttributeNode)
            {
                return ((AttributeNode)parentNode).TypeInfo;
            }
            if (parentNode is VariableNode)
            {
                return ((VariableNode)parentNode).TypeInfo;
            }
            if (parentNode is SDTVariableNode)
            {
                return ((SDTVariableNode)parentNode).TypeInfo;
            }
            return null;
        }
        
        public Suggest_Enum GetSuggestValue(IPropertyBag properties) => ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).Suggest;
        
        public ControlDataSourceFrom_Enum GetDataSourceFrom(IPropertyBag properties) => ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).DataSourceFrom;
        
        /// <summary>
        /// Explicit interface member: the control type is read from the same bag through
        /// ControlTypeProperty.Instance, not from the node.
        /// </summary>
        LanviRaControlType_Enum IControlInfoResolverProxy.GetControlType(IPropertyBag properties) => ControlTypeProperty.Instance.GetValue(properties);  

        public static readonly ControlInfoResolverProxy Instance = new ControlInfoResolverProxy();
        private ControlInfoResolverProxy()
        { }
    }

    /// <summary>
    /// Control-type property bound to ControlInfoResolverProxy.Instance so its resolvers get the
    /// same node context as the other control-info properties.
    /// </summary>
    internal class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
    {
        public static ControlTypeProperty Instance { get; } = new ControlTypeProperty();

        protected ControlTypeProperty() : base(ControlInfoResolverProxy.Instance) { }
    }
}
