/*
 * Adds a filter entry for a selected attribute in a pattern instance tree, and decides when that
 * command is shown and enabled. Exec finds or creates the "Filter" group under the WorkWith or
 * SubWorkWith element and appends a filterAttribute based on the attribute. It then lets
 * subclasses adjust the entry through ConfigureFilter before applying type-based defaults. Query
 * shows the command only for attributes under those element types, and disables it once
 * FilterExistsForAttribute finds a matching filter.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return LanviRa.Resources.Icons.Filters.ToBitmap();
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// The null-conditional chain yields null instead of throwing when a parent level or
			// the Filter group is missing.
			PatternInstanceElement filtersRoot = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault<PatternInstanceElement>(c => c.Type == "Filter");
			// A new filter group is created only when the element sits under an Attributes node of
			// a WorkWith or SubWorkWith.
			if (filtersRoot == null && this.BaseElement.Parent.Type == "Attributes")
			{
				PatternInstanceElement workWithElm = this.BaseElement.Parent.Parent as PatternInstanceElement;
				if (workWithElm.Type == "WorkWith" || workWithElm.Type == "SubWorkWith")
					filtersRoot = workWithElm.Children.AddNewElement("filter") as PatternInstanceElement;
			}

			if (filtersRoot != null)
			{
				Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
				if (att != null)
				{
					PatternInstanceElement filterAttElement = filtersRoot.Children.AddNewElement("filterAttribute") as PatternInstanceElement;
					// For example, attribute "CustomerId" produces the filter name
					// "CustomerId_Filter".
					filterAttElement.Attributes["name"] = att.Name + "_Filter";
					filterAttElement.Attributes["basedOn"] = att;

					// Runs before the defaults below, so those assignments override anything a
					// subclass sets for allValue or filterType.
					this.ConfigureFilter(filterAttElement);

					if (att.GetPropertyValue<int>("ControlType") == 0) //Edit
						filterAttElement.Attributes["allValue"] = true;

					// Date and datetime attributes get a DateRange filter instead of the default
					// type.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
						filterAttElement.Attributes["filterType"] = "DateRange";
				}
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (this.BaseElement.Parent.Type == "Attributes")
			{
				PatternInstanceElement workWithElm = this.BaseElement.Parent.Parent as PatternInstanceElement;
				if (workWithElm.Type == "WorkWith" || workWithElm.Type == "SubWorkWith")
				{
					status.Visible(true);
					status.Enable(!FilterExistsForAttribute());
					return;
				}
			}
			status.Visible(false);
			status.Enable(false);
		}

		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement workWithElm = this.BaseElement.Parent.Parent as PatternInstanceElement;
			PatternInstanceElement filtersRoot = workWithElm.Children.FirstOrDefault<PatternInstanceElement>(c => c.Type == "Filter");
			if(filtersRoot != null)
			{
				KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filters whose displayIn is the enum default count, and a match needs both
				// the entity key id and type to equal the attribute's.
				return filtersRoot.SelectElements("//filterAttribute")
					.Where<PatternInstanceElement>(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
					.Select<PatternInstanceElement, KBObjectReference>(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => ((EntityKey)k.EntityKey).Id == ((EntityKey)attKey.EntityKey).Id && ((EntityKey)k.EntityKey).Type == ((EntityKey)attKey.EntityKey).Type);
            }
            return false;
        }
    }
}
