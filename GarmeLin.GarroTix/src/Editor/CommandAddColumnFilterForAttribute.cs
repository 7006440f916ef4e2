/*
 * Variant of the add-filter command that creates a filter shown in the grid column instead of in
 * the detailed filters section. ConfigureFilter tags the new filterAttribute.
 * FilterExistsForAttribute, which the base Query uses to enable the command, counts only column
 * filters.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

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
			get
			{
				return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute;
			}
		}

		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);
			// Appends _Column to the name Exec already assigned, so attribute Price gets
			// Price_Filter_Column and stays distinct from a detailed-section filter on the same
			// attribute.
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"]?.ToString() + "_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn", Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column);
		}

		protected override bool FilterExistsForAttribute()
		{
			PatternInstanceElement fltrElement = base.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (fltrElement != null)
			{
				KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Matches basedOnReference against the attribute's attributeReference by entity Id
				// and Type. A missing reference on either side never matches.
				return fltrElement
						.SelectElements("//filterAttribute")
						.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column)
						.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
						.Any(k => k != null && attKey != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
