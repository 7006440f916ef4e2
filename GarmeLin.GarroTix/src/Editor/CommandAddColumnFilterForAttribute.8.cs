/*
 * Adds a filter on an attribute that appears as a dynamic filter in a grid column, reusing the
 * add-filter command it derives from. The base configuration fills in the new filter element, and
 * this class then renames it and sets where it is displayed, while its existence check tracks only
 * column filters.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{

		}

		public override string Text
		{
			get { return Messages.CmdAddColumnFilterForAttribute; }
		}

		protected override void ConfigureFilter(Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);

			// Runs after the base configuration, so the suffix is added to whatever name that step
			// set; "Price" becomes "Price_Column".
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";

			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.GridColumnDynamicFilterForAttribute);
		}

		protected override bool FilterExistsForAttribute()
		{
			PatternInstanceElement filtersElm = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filtersElm != null)
			{
				KBObjectReference attKey = ((PatternInstanceElement)BaseElement).Attributes["attributeReference"] as KBObjectReference;

				// A filter on the same attribute with a different displayIn value is not counted,
				// and a match requires the entity Id and Type of basedOnReference to equal those
				// of this element's attributeReference.
				return filtersElm.SelectElements("//filterAttribute").Where(f => ((PatternInstanceElement)f).Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.GridColumnDynamicFilterForAttribute)
					.Select(f => ((PatternInstanceElement)f).Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;
		}
	}
}
