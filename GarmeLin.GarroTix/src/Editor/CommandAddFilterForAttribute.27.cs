/*
 * Adds a filter entry for the selected attribute of a work-with pattern instance, creating the
 * filter element first when it is absent. Exec finds the "Filter" sibling under the grandparent
 * element, adds a filterAttribute based on the attribute, and lets subclasses adjust it through
 * ConfigureFilter before the allValue and date defaults are applied. Query shows the command only
 * for attributes of WorkWith or SubWorkWith, and disables it once such a filter exists.
 */
using System;
using System.Drawing;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Entities;
using System.Linq;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI.Patterns;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text => GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute;
		public override Image Image => Icons.Filters.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			// The null-conditional chain yields null when any level is missing, so the lookup
			// itself does not throw.
			PatternInstanceElement filterElement = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			// A filter element is created only under the Attributes of a WorkWith or SubWorkWith;
			// in any other place Exec does nothing.
			if (filterElement == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					filterElement = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}
			if (filterElement != null)
			{
				Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;
				if (attribute != null)
				{
					var newFilter = filterElement.Children.AddNewElement("filterAttribute");
					newFilter.Attributes["name"] = attribute.Name;
					newFilter.Attributes["basedOn"] = attribute;
					// Runs before allValue and filterType are assigned, so those later assignments
					// override any values the subclass set for the same keys.
					ConfigureFilter(newFilter);
					if (attribute.GetPropertyValue<int>("ControlType") == 0)
					{
						newFilter.Attributes["allValue"] = true;
					}
					if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
					{
						newFilter.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// The command stays visible but is disabled once a matching filter exists, which
				// keeps a second filter for the same attribute from being added.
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
			var filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filterElement == null)
			{
				return false;
			}
			var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only filters whose displayIn is the enum default count as matches. References are
			// compared by entity id and type, so a filter on the same attribute with another
			// displayIn does not block the command.
			return filterElement.SelectElements("//filterAttribute").Cast<PatternInstanceElement>()
										.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
										.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
										.Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
