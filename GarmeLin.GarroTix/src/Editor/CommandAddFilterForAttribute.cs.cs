/*
 * Adds a filter for the attribute of the selected pattern element when that element sits in an
 * "Attributes" list under a "WorkWith" or "SubWorkWith" element. Query enables the command only
 * while FilterExistsForAttribute finds no matching filter. Exec finds or creates the sibling
 * "Filter" collection, appends a "filterAttribute" based on the attribute, and calls
 * ConfigureFilter before setting type defaults.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;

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
			PatternInstanceElement filter1 = null;
			if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
			{
				// The filter collection is looked up as a sibling of the "Attributes" list, under
				// the grandparent element.
				filter1 = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			}

			if (filter1 == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					// A missing collection is created only under WorkWith or SubWorkWith;
					// elsewhere filter1 stays null and nothing is added.
					filter1 = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}

			if (filter1 != null)
			{
				var attribute = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
				if (attribute != null)
				{
					PatternInstanceElement filterAttElement = filter1.Children.AddNewElement("filterAttribute");
					// Example: an attribute named CustomerName gives a filter named
					// CustomerName_Filter.
					filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
					filterAttElement.Attributes["basedOn"] = attribute;
					// Runs after name and basedOn are set; allValue and filterType are assigned
					// afterwards, so they replace any values this hook sets for them.
					ConfigureFilter(filterAttElement);

					if (((PropertiesObject)attribute).GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}

					// DATE and DATETIME attributes get a date range filter.
					if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					status.Visible(true);
					// Visible here but disabled once a matching filter exists, so this command
					// adds each attribute once.
					status.Enable(!FilterExistsForAttribute());
					return;
				}
			}

			status.Visible(false);
			status.Enable(false);
		}

		protected virtual bool FilterExistsForAttribute()
		{
            var filtersCollectionElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filtersCollectionElement != null)
            {
                var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Searches every filterAttribute below the collection, keeps those displayed in
                // the filter area, and matches both entity key id and type of their basedOn
                // reference against the element's attribute reference.
                return filtersCollectionElement.SelectElements("//filterAttribute").
                    Where(f=>((PropertiesObject)(f.Attributes)).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filter).
                    Select(f => f.Attributes["basedOnReference"] as KBObjectReference).
                    Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            
            // Without a filter collection no filter can exist yet.
            return false;
		}
	}
}
