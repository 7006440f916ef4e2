/*
 * Adds a filter for the selected attribute that is shown as a grid column, building on the base
 * filter command. ConfigureFilter lets the base set up the new element and then marks it as a
 * column filter. FilterExistsForAttribute looks only at column filters, so a filter on the same
 * attribute shown elsewhere does not count as a duplicate.
 */
using System;
using System.Linq;
using System.Runtime;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;


namespace GarmeLin.GarroTix.Editor
{
	class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement) : base(onElement)
		{

		}
		
		public override string Text
		{
			get { return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute; }
		}
		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);
			
			// Runs after the base setup so the suffix is added to the name the base chose; for
			// example, "Price" becomes "Price_Column".
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
			((PropertiesObject)filterAttElement.Attributes).SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
		}
		protected override bool FilterExistsForAttribute()
		{
			var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
			PatternInstanceElement container = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (container != null)
			{
				// Two references match when both their entity Id and their entity Type are equal.
				return container.SelectElements("//filterAttribute").Where(f => ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
