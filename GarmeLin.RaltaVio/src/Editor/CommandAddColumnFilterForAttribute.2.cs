/*
 * Creates a grid-column variant of the base attribute filter: after the base configuration, the
 * new element's name gets a "_Column" suffix and displayIn is set to Column. The duplicate check
 * finds the "Filter" child of the base element's grandparent and compares attribute references.
 */
using System.Linq;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;

using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Objects;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Command used to create a filter for a column inside a grid.
	/// </summary>
	internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement) : base(onElement)
		{
		}

		public override string Text => Messages.CmdAddColumnFilterForAttribute;

		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);

			// Appending after the base call keeps the base name, so "Price" becomes
			// "Price_Column".
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
		}

		protected override bool FilterExistsForAttribute()
		{
			var filtersElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			// Without a Filter element no filter can exist yet.
			if (filtersElement == null)
				return false;

			var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only column-displayed filters count, and a match needs both entity id and type equal
			// to the base element's attributeReference.
			var exists = filtersElement.SelectElements("//filterAttribute")
									   .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column)
									   .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
									   .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);

			return exists;
		}
	}
}
