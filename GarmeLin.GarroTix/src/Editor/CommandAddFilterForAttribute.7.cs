/*
 * Adds a filter for the selected attribute to a WorkWith or SubWorkWith pattern instance, creating
 * the filter group element first if the grandparent has none. Query shows the command only for an
 * element under "Attributes" inside one of those two types. It enables the command only when
 * FilterExistsForAttribute finds no filter-bar filter for the same attribute. Subclasses can
 * adjust the new element through ConfigureFilter.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdAddFilterForAttribute;
		public override System.Drawing.Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();
		public override void Exec(CommandData cmdData)
		{
			// The null-conditional chain yields null when the grandparent or its children are
			// missing, which leads into the creation branch below.
			PatternInstanceElement filters = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(delegate (PatternInstanceElement c)
			{
				return (c.Type == "Filter");
			});
			// A group is created only under WorkWith or SubWorkWith; otherwise nothing is added.
			if (filters == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith")
				{
					filters = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
				else if (BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					filters = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}
			if (filters != null)
			{
				Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;
				if (attribute != null)
				{
					PatternInstanceElement filter = filters.Children.AddNewElement("filterAttribute");
					// For example, an attribute named CustomerId gives CustomerId_Filter.
					filter.Attributes["name"] = attribute.Name + "_Filter";
					filter.Attributes["basedOn"] = attribute;
					// The hook runs first, so allValue and filterType set by a subclass are
					// overwritten whenever the conditions below hold.
					ConfigureFilter(filter);
					if (((PropertiesObject)attribute).GetPropertyValue<int>("ControlType") == 0)
					{
						filter.Attributes["allValue"] = true;
					}
					if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
					{
						filter.Attributes["filterType"] = "DateRange";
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
			if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "WorkWith")
			{
				status.Visible(true);
				// Disabling rather than hiding keeps the command visible while blocking a
				// duplicate filter-bar filter.
				status.Enable(!FilterExistsForAttribute());
			}
			else if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "SubWorkWith")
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
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filterAttElement = BaseElement.Parent.Parent.Children.FirstOrDefault(delegate (PatternInstanceElement c) { return c.Type == "Filter"; });
			if (filterAttElement == null)
				return false;
			KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only filterAttribute elements shown in the filter bar count, and a match needs both
			// the entity Id and Type of BaseElement's attributeReference.
			return filterAttElement.SelectElements("//filterAttribute").Where(delegate (PatternInstanceElement f) { 
				return ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.FilterBar; }).Select(delegate (PatternInstanceElement f) 
			{ 
				return  f.Attributes["basedOnReference"] as KBObjectReference; 
			})
			.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
