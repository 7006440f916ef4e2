/*
 * Adds a filter entry for an attribute listed under a WorkWith or SubWorkWith attributes node.
 * Query shows the command only in that position and disables it when a filter already covers the
 * attribute. Exec finds or creates the sibling Filter element, then appends a filterAttribute
 * named after the attribute and based on it. Subclasses can adjust the new element through
 * ConfigureFilter before the control-type and date defaults are set.
 */
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get	{ return Messages.CmdAddFilterForAttribute; }
		}

		public override Image Image
		{
			get	{ return Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement existingFilter = null;
			PatternInstanceElement parent = BaseElement.Parent;
			// The filter is looked up among the grandparent's children, which is the node that
			// owns the attributes list.
			if (parent != null && parent.Parent != null && parent.Parent.Children != null)
				existingFilter = parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			// create the filter element
			if (existingFilter == null && BaseElement.Parent.Type == "Attributes")
			{
				// A new filter is created only under a WorkWith or SubWorkWith owner; in any other
				// case existingFilter stays null and Exec returns.
				string ownerType = BaseElement.Parent.Parent.Type;
				if (ownerType == "WorkWith" || ownerType == "SubWorkWith")
					existingFilter = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (existingFilter == null)
				return;

			Attribute att = BaseElement.Attributes["attribute"] as Attribute;
			// This return comes after the filter element may already have been created above.
			if (att == null)
				return;

			PatternInstanceElement attFilter = (PatternInstanceElement)existingFilter.Children.AddNewElement("filterAttribute");
			attFilter.Attributes["name"] = att.Name + "_Filter";
			attFilter.Attributes["basedOn"] = att;

			// call events
			ConfigureFilter(attFilter);

			// These defaults run after ConfigureFilter, so they replace anything it set for
			// allValue or filterType.
			if (att.GetPropertyValue<int>("ControlType") == 0)
				attFilter.Attributes["allValue"] = true;
			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
				attFilter.Attributes["filterType"] = "DateRange";
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes")
			{
				string ownerType = BaseElement.Parent.Parent.Type;
				if (ownerType == "WorkWith" || ownerType == "SubWorkWith")
				{
					status.Visible(true);
					// The command stays visible here, but it is disabled once a matching filter
					// exists.
					bool enable = FilterExistsForAttribute() == false;
					status.Enable(enable);
					return;
				}
			}

			status.Visible(false);
			status.Enable(false);
		}

		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement existingFilterForAtt = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (existingFilterForAtt != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filterAttribute elements displayed in the Filter area count, and each is
				// matched to this attribute by both entity id and entity type.
				var attFilters = existingFilterForAtt.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filter);
				var attFiltersBasedOn = attFilters.Select(f => f.Attributes["basedOnReference"] as KBObjectReference);
				return attFiltersBasedOn.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
