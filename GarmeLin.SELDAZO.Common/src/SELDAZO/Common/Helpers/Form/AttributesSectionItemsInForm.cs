/*
 * Renders section attribute items by passing an empty attribute dictionary to the item's HtmlValue
 * and HtmlDescription, which is the same output ItemInForm's defaults give.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.Helpers.Form
{
	public class AttributesSectionItemsInForm : ItemInForm
	{
		public override string putNode(Item.IElementRelativePositionItem item)
		{
			Dictionary<string, object> formAttributes = new Dictionary<string, object>();

			return item.HtmlValue(formAttributes);
		}

		public override string putNodeDescription(Item.IElementRelativePositionItem item)
		{
			Dictionary<string, object> formAttributes = new Dictionary<string, object>();

			return item.HtmlDescription(formAttributes);
		}
	}
}
