/*
 * Adds a filter entry for the selected attribute under a WorkWith or SubWorkWith Attributes node,
 * creating the sibling filter element if none exists. Query shows the command only in that
 * position and disables it once a Normal-display filter already uses the same attribute. Exec
 * builds the filterAttribute and calls the ConfigureFilter hook before setting type-based
 * defaults.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{
			get { return Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// The null-conditional chain gives null instead of throwing when a grandparent or
			// child list is missing.
			PatternInstanceElement parent = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			if (parent == null && BaseElement.Parent.Type == "Attributes"
				&& (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				parent = BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			// Outside the WorkWith layout with no Filter, nothing is added.
			if (parent == null)
				return;

			Jalnora.Genexus.Common.Objects.Attribute baseAttribute = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (baseAttribute == null)
				return;

			PatternInstanceElement filterAttElement = parent.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = baseAttribute.Name;
			filterAttElement.Attributes["basedOn"] = baseAttribute;
			// This hook runs before the defaults below, so those defaults override any allValue or
			// filterType a subclass sets here.
			ConfigureFilter(filterAttElement);

			if (baseAttribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}

			// Date and datetime attributes get a DateRange filter, and other types keep the
			// default filterType.
			if (baseAttribute.Type == eDBType.DATE || baseAttribute.Type == eDBType.DATETIME)
			{
				filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			PatternInstanceElement parent = BaseElement.Parent;
			if (parent.Type == "Attributes" && (parent.Parent.Type == "WorkWith" || parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				status.Enable(!FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		/// Compares by EntityKey Id and Type across filterAttributes at any depth under the Filter.
		/// A null reference on either side never matches, so a missing attributeReference leaves
		/// the command enabled.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement existingFilter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (existingFilter != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

				return existingFilter.SelectElements("//filterAttribute")
					.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Normal)
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(filterAttKey => filterAttKey != null && attKey != null &&
						   filterAttKey.EntityKey.Id == attKey.EntityKey.Id &&
						   filterAttKey.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
