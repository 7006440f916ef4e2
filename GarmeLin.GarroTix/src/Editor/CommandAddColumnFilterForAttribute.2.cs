/*
 * Overrides the two hooks of the base add-filter command so that it works with column filters.
 * ConfigureFilter turns a newly built filter element into one shown in a column.
 * FilterExistsForAttribute reports whether a column filter for the same attribute already exists.
 */
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix;
using System;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddColumnFilterForAttribute:CommandAddFilterForAttribute
	{
		#region Constructors
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{

		}
		#endregion

		#region Public Properties
		public override string Text
		{
			get { return Messages.CmdAddColumnFilterForAttribute; }
		}

		#endregion
		#region Overriden methods
		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			// The base settings are applied first, so the name suffixed below is the one the base
			// assigned, and displayIn ends up as In_Column whatever the base set.
			base.ConfigureFilter(filterAttElement);
			// For example, "Price" becomes "Price_Column". A null name gives just "_Column",
			// because null concatenates as an empty string.
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"]?.ToString() + "_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.In_Column);
		}
		protected override bool FilterExistsForAttribute()
		{
			// Searches the grandparent, the node holding the attribute list, for its first
			// "Filter" child. Without one, the method returns false.
			PatternInstanceElement template = BaseElement.Parent.Parent.Children.FirstOrDefault(c => { return c.Type == "Filter"; });
			if (template != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filterAttribute elements displayed in a column count. A filter matches when
				// its basedOnReference has the same entity key Id and Type as this element's
				// attributeReference, so a filter shown elsewhere for the same attribute does not
				// count.
				return (Enumerable.Any(Enumerable.Select(Enumerable.Where(template.SelectElements("//filterAttribute"), f => { return ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.In_Column; }), f => { return f.Attributes["basedOnReference"] as KBObjectReference; }), k => { return k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type; }));
			}
			return false;
		}

		#endregion
	}
}
