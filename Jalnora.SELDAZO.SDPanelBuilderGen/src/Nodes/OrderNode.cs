/*
 * Groups a list of attribute entries into one named compound order and turns it into two forms.
 * One is an OrderOption that pairs each resolved attribute with its ascending flag, and the other
 * is a space-separated order expression. When the order name is unset, GetDefaultValue fills it
 * from the first entry's description or from the node's internal name. The W alias is the same
 * tuple type OrderOption takes, so the projected pairs pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Properties;
using W = System.ValueTuple<Artech.Genexus.Common.Objects.Attribute, bool>;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ChildDefinition(typeof(OrderAttributeNode),true,true)]	
	[NodeDefinition("OrderNode", false, "Order",InternalNameVisible=false, CaptionProperties="OrderName")]
	public class OrderNode : BaseDesignerNode, INodeGetDefaultValue, IOrderOptionProvider
	{
		public OrderNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
		{
        }

        public override string InternalCaption
        {
            get
            {
                return $"Compound Order ({OrderName})";
            }
        }

        [Description("Name")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition(NotNull = true)]
		public string OrderName
		{
			get
			{
				return GetPropertyValue<String>("OrderName"); 
			}
			set
			{
				SetPropertyValue("OrderName", value);
			}
		}

		/// <summary>
		/// OrderName is the only property with a resolver. Any other property name raises
		/// SDPanelDesignerException, carrying the name and the node path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "OrderName")
			{
				// An empty order has no entry to borrow a description from, so it falls back to
				// InternalName.
				if (Children.Count > 0)
					value = ((Children[0] as OrderAttributeNode).Description);
				else
					value = InternalName;
				return true;
			}
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}		        

        /// <summary>
        /// Yields exactly one option per node. The Select is deferred, so attributes are looked up
        /// in the model only when the pairs are enumerated.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            yield return new OrderOption(OrderName, this.GetChildrenByType<OrderAttributeNode>().Select(oa=> new W((oa.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute), oa.Ascending)));
        }

        /// <summary>
        /// Keeps child order, leaving ascending names bare and putting descending ones in
        /// parentheses. For example, A ascending then B descending gives "A (B)", and no children
        /// gives an empty string.
        /// </summary>
        public string GenerateOrderExpression()
        {
            return String.Join(" ",this.GetChildrenByType<OrderAttributeNode>().Select(a => a.Ascending ? a.Attribute.GetName(this.FormDesignerPart.Model) : $"({a.Attribute.GetName(this.FormDesignerPart.Model)})").ToArray());
        }

        public override int GetHelpPageId() 
        {
            return 20011;
        }
        
    }

}
