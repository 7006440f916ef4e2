/*
 * Wires the auto-resize, width and height property definitions to one context helper,
 * SizePropertiesHelper, which tells them which KB object a designer node is based on and whether
 * defaults should come from that typed object. The helper is stateless and shared through its
 * static Instance. The file also supplies a calculated description property bound to the name
 * "Description".
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    #region AutoResizeProperty
    internal class AutoResizeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.AutoResizeProperty
    {
        /// <summary>
        /// Always false, so auto-resize is never forced off by this generator.
        /// </summary>
        public override bool ForceValueToFalse(IPropertyBag properties) => false;
        public override Common.PropertyDefinitions.IAttributeSizePropertyContextProxy GetSizeableHelper()
        {
            return SizePropertiesHelper.Instance;
        }

        public static AutoResizeProperty Instance { get; } = new AutoResizeProperty();
    }
    #endregion

    #region WidthProperty
    internal class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
    {
        private WidthProperty() : base(SizePropertiesHelper.Instance) { }

        public static WidthProperty Instance { get; } = new WidthProperty();
    }
    #endregion


    #region HeightProperty
    internal class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
    {
        private HeightProperty() : base(SizePropertiesHelper.Instance) { }

        public static HeightProperty Instance { get; } = new HeightProperty();
    }
    #endregion

    public class SizePropertiesHelper : IAttributeSizePropertyContextProxy
    {
        private SizePropertiesHelper()
        { }

        #region IAttributeSizePropertyContextProxy Members

        /// <summary>
        /// Attribute nodes give their attribute, variable nodes their BasedOnObject, and every
        /// other node null.
        /// </summary>
        public KBObject GetBasedOnKBObject(IPropertyBag properties)
        {
            BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
            if (node is AttributeNode attNode)
            {
                return attNode.GetAttribute();
            }
            else if (node is VariableNode varNode)
            {
                return varNode.BasedOnObject;
            }
            return null;
        }

        /// <summary>
        /// Nodes under a GridColumnsNode and SDT variable nodes skip loading size defaults from
        /// their typed object; all others load them.
        /// </summary>
        public bool ShouldLoadDefaultFromTypedObject(IPropertyBag properties)
        {
            var currentNode = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
            return !(currentNode.Parent is GridColumnsNode)
                   && !(currentNode is SDTVariableNode);
        }
        #endregion

        public readonly static SizePropertiesHelper Instance = new SizePropertiesHelper();
    }

    internal class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
    {
        /// <summary>
        /// Passes "Description" to the base constructor.
        /// </summary>
        private CalculatedDescriptionProperty() : base("Description") { }
        public static CalculatedDescriptionProperty Instance { get; } = new CalculatedDescriptionProperty();
    }
}
