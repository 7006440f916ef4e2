/*
 * Defines a designer node for one attribute within a sort order. Its attribute reference,
 * description and ascending flag live in the node's property bag. When no description is set, it
 * is derived from the enclosing grid's base transaction and the attribute. The node's caption
 * shows the attribute's name.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("OrderAttribute", true, "Attribute", InternalNameVisible = false, InternalNameDescription = "Id", CaptionProperties = "Attribute")]
    public class OrderAttributeNode : BaseDesignerNode, INodeGetDefaultValue
    {
        public OrderAttributeNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
        {
        }

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Defaults to true; OrderNode.GenerateOrderExpression reads this flag and wraps the
        /// attribute name in parentheses when it is false.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(true)]
        public bool Ascending
        {
            get { return GetPropertyValue<bool>("Ascending"); }
            set { SetPropertyValue("Ascending", value); }
        }

        /// <summary>
        /// Resolves only "Description": it finds the nearest GridNode ancestor and loads its base
        /// transaction, and loads the referenced attribute. Either may end up null, when there is
        /// no grid, no base transaction or no attribute set. Both are passed to the shared title
        /// resolver with false. Any other property name throws instead of returning false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                GridNode grid = GetParent<GridNode>();
                Transaction trn = grid != null && grid.BaseTrn != null ? grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction : null;
                Artech.Genexus.Common.Objects.Attribute att = Attribute != null ? Attribute.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute : null;

                value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeTitleText(trn, att, false);
            }
            else
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption until an attribute is chosen, so an unset node
                // still has a caption.
                return (Attribute == null) ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model);
            }
        }

        public override int GetHelpPageId()
        {
            return 20056;
        }
    }
}
