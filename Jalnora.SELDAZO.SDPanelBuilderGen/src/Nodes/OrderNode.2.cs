/*
 * Models one compound sort order whose OrderAttributeNode children, taken in child order, list the
 * attributes to sort by. OrderName gets its default through GetDefaultValue: the internal name
 * while there are no children, otherwise the first child's Description. The same children yield
 * one OrderOption of attribute and direction pairs, and a text expression in which descending
 * attributes are wrapped in parentheses.
 */
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("OrderNode", false, "Order", InternalNameVisible = false, CaptionProperties = "OrderName")]
	public class OrderNode : BaseDesignerNode, INodeGetDefaultValue, IOrderOptionProvider
	{
		#region Properties
		public override string InternalCaption
		{
			get { return "Compound Order (" + OrderName + ")"; }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Description("Name")]
		public string OrderName
		{
			get { return GetPropertyValue<string>("OrderName"); }
			set { SetPropertyValue("OrderName", value); }
		}
		#endregion

		#region Public Methods

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "OrderName")
			{
				// For example, a freshly added order with no children takes its internal name, and
				// after attributes are added it takes the first attribute's description.
				if (Children.Count <= 0)
				{
					value = InternalName;
				}
				else
				{
					value = (Children[0] as OrderAttributeNode).Description;
				}
				return true;
			}

			// Only OrderName has a default resolver, so any other property name throws, naming
			// that property and this node's path.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            // The whole compound node yields one option, and the attribute query inside it runs
            // lazily, only when that option's sequence is enumerated.
            yield return new OrderOption(OrderName, from oa in this.GetChildrenByType<OrderAttributeNode>() select (oa.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute, oa.Ascending));
        }

        public string GenerateOrderExpression()
        {
            // For example, children A ascending then B descending give "A (B)".
            return string.Join(" ", (from a in GetChildrenByType<OrderAttributeNode>()
                                    select a.Ascending
                                        ? a.Attribute.GetName(FormDesignerPart.Model)
                                        : "(" + a.Attribute.GetName(FormDesignerPart.Model) + ")"
                                    ).ToArray());
        }

        public override int GetHelpPageId()
		{
			return 20011;
		}

        #endregion Public Methods
    }
}
