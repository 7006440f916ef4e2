/*
 * Editor command that adds an attribute filter shown in grid columns. It reuses the base
 * attribute-filter command and changes only the label, how the new filter element is configured
 * and how duplicates are detected.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Editor;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using System.Linq;

namespace GarmeLin.RaltaVio.Editor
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
				return Messages.CmdAddColumnFilterForAttribute;
			}
		}

		/// <summary>
		/// The base configures the element first, so the suffix is appended to the name it set: a
		/// base name of CustomerName becomes CustomerName_Column.
		/// </summary>
		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);
			filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";

			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.DisplayIn_Columns);
		}

		protected override bool FilterExistsForAttribute()
		{
			// Looks for the first Filter element under the grandparent of BaseElement; if there is
			// none, no column filter can exist yet.
			PatternInstanceElement patternInstance = BaseElement.Parent.Parent.Children.Where(c => c.Type == "Filter").FirstOrDefault();
			if (patternInstance != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filters displayed in columns count, and a match needs both the entity key
				// id and the type of basedOnReference to equal the attribute's reference.
				return patternInstance.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.DisplayIn_Columns).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;
		}
	}
}
