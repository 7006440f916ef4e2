/*
 * Adds a filter for an attribute that is shown as a column. It reuses the base command's filter
 * setup, then marks the filter to display in a column and suffixes its name. An existing filter is
 * reported only when a column-displayed filter already refers to the same attribute.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.CustomControls;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get { return Messages.CmdAddColumnFilterForAttribute; }
		}

		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);

			// Runs after the base setup, so the suffix is added to the name that setup left:
			// "Price" becomes "Price_Column".
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
		}

		protected override bool FilterExistsForAttribute()
		{
			var BaseElement = this.BaseElement;
			KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

			// The Filter node is looked up among the children of the base element's grandparent,
			// and without one no filter exists. Otherwise only filterAttribute nodes displayed in
			// Column count, and they must match both the entity key id and type.
			PatternInstanceElement filterKeyAttribute = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filterKeyAttribute != null)
				return filterKeyAttribute.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column)
						   .Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			return false;
		}
	}
}
