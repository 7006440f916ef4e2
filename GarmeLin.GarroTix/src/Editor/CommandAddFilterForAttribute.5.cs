/*
 * Adds a filter entry for the selected attribute to the Filter element of its enclosing work-with
 * node, and creates that Filter element if none exists. Query shows the command only for an
 * attribute listed under Attributes of a WorkWith or SubWorkWith. It enables the command only when
 * no matching filter entry exists yet. Exec then builds the entry and passes it to the
 * ConfigureFilter hook.
 */
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	///     Adds a filter for the selected attribute to the filter section of the work with
	/// </summary>
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddFilterForAttribute; }
		}

		public override Image Image
		{
			get { return Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// Search for Filter pattern in the workwith
			PatternInstanceElement filter = null;
			// The grandparent of the selected element is the work-with node, and its children are
			// searched for an existing Filter.
			if (BaseElement.Parent != null && BaseElement.Parent.Parent != null)
			{
				IEnumerable<PatternInstanceElement> workWithChildren = BaseElement.Parent.Parent.Children;
				if (workWithChildren != null)
				{
					filter = workWithChildren.FirstOrDefault(c => c.Type == "Filter");
				}
			}

			// A new Filter is created only in the placement that Query also requires.
			if (filter == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					filter = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}

			if (filter != null)
			{
				Attribute att = BaseElement.Attributes["attribute"] as Attribute;
				if (att != null)
				{
					// Add new filterAttribute and configure it
					PatternInstanceElement filterAttElement = filter.Children.AddNewElement("filterAttribute");
					// For example, an attribute named CustomerId gives CustomerId_Filter.
					filterAttElement.Attributes["name"] = att.Name + "_Filter";
					filterAttElement.Attributes["basedOn"] = att;
					// The hook runs after name and basedOn are set, so overrides can read them.
					// The later allValue and filterType assignments overwrite any value the hook
					// sets for those keys.
					ConfigureFilter(filterAttElement);
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}
					// Date and datetime attributes get a DateRange filter; other types keep the
					// default filterType.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		/// <summary>
		/// Empty by default, so the base command adds the filter entry without extra settings.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{ }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (this.BaseElement.Parent.Type == "Attributes" &&
				(this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// Disabling rather than hiding keeps the command visible while blocking a
				// duplicate filter.
				status.Enable(!FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		protected virtual bool FilterExistsForAttribute()
		{
			var filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filter != null)
			{
				// Entries match by entity key id and type, not by object identity. Entries with
				// any other displayIn value are ignored, so they do not block the command.
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Search for basedOn attributes
				return filter.SelectElements("//filterAttribute")
					.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.WorkWithAndPrompt)
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => k != null &&
						k.EntityKey.Id == attKey.EntityKey.Id &&
						k.EntityKey.Type == attKey.EntityKey.Type);
			}
			// Without a Filter element, no duplicate can exist.
			return false;
		}
	}
}
