/*
 * Groups OrderAttributeNode children into one named compound sort order for a grid. The order's
 * name defaults to the first child's description, or to the node's internal name when it has no
 * children. The node gives its grid one order option. For grids that have a base table or are HTML
 * fragments, that option also carries a sort expression built from the child attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Order", false, "Order", InternalNameVisible = false, CaptionProperties = "OrderName")]
    public class OrderNode : BaseDesignerNode, INodeGetDefaultValue, IOrderOptionProvider
    {
        public OrderNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            get
            {
                return "Compound Order (" + OrderName + ")";
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [System.ComponentModel.Description("Name")]
        public string OrderName
        {
            get { return GetPropertyValue<string>("OrderName"); }
            set { SetPropertyValue("OrderName", value); }
        }

        public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
        {
            // The default name follows whichever child is first, so reordering or editing that
            // child changes an unset OrderName.
            if (propertyName == "OrderName")
            {
                if (Children.Count > 0)
                {
                    value = (Children[0] as OrderAttributeNode).Description;
                }
                else
                {
                    value = InternalName;
                }
            }

            else
            {
                throw new WebPanelDesignerException(
                    string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
            }
            return true;
        }
        /// <summary>
        /// Returns zero or one option, labeled with OrderName in double quotes. For WithBaseTable
        /// and HtmlFragment grids, the option is added only when at least one OrderAttributeNode
        /// child exists. Every other grid type gets an option with an empty expression.
        /// </summary>
        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            BaseGridNode parent = GetParent<BaseGridNode>();
            List<OrderOption> options = new List<OrderOption>();
            if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable || parent.GridType == BaseGridNode.GridType_Enum.HtmlFragment)
            {
                if (HasChildNodeType(typeof(OrderAttributeNode)))
                {
                    options.Add(new OrderOption("\"" + OrderName + "\"", GenerateOrderExpression()));
                }
            }
            else
            {
                options.Add(new OrderOption("\"" + OrderName + "\"", string.Empty));
            }
            return options;
        }
        /// <summary>
        /// Joins attribute names with spaces and puts descending ones in parentheses. For example,
        /// A ascending and B descending give "A (B)", and no children give an empty string.
        /// </summary>
        public string GenerateOrderExpression()
        {
            string expression = string.Join(" ",
                GetChildrenByType<OrderAttributeNode>().
                    Select( e => (e.Ascending) ? e.Attribute.GetName(FormDesignerPart.Model) : "(" + e.Attribute.GetName(FormDesignerPart.Model) + ")").ToArray());
            return expression;
        }
        public override int GetHelpPageId()
        {
            return 20011;
        }
    }
}
