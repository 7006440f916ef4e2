/*
 * Adds a filter for the attribute element the command runs on, when that element sits in an
 * Attributes list under a WorkWith or SubWorkWith element. Query shows the command only in that
 * position and disables it once a matching filter exists. Exec finds or creates the Filter element
 * beside the Attributes list, appends a filterAttribute based on the attribute, then applies
 * defaults.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Resources;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{
			get { return Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// The Filter element is searched among the children of the grandparent, so it is a
			// sibling of the Attributes list.
			PatternInstanceElement filterLevel = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

			if (filterLevel == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					filterLevel = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}

			if (filterLevel == null)
			{
				return;
			}

			Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;

			if (attribute == null)
			{
				return;
			}

			PatternInstanceElement filterAttribute = filterLevel.Children.AddNewElement("filterAttribute");
			// For an attribute named CustomerId, the filter is named CustomerId_Filter.
			filterAttribute.Attributes["name"] = attribute.Name + "_Filter";
			filterAttribute.Attributes["basedOn"] = attribute;

			// Subclass values for allValue or filterType are overwritten by the steps below.
			ConfigureFilter(filterAttribute);

			// A ControlType of zero turns on allValue.
			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttribute.Attributes["allValue"] = true;
			}

			// Date and datetime attributes get a DateRange filter.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME) filterAttribute.Attributes["filterType"] = "DateRange";
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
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
			KBObjectReference attKey;

			var filterLevel = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filterLevel != null)
			{
				attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

				// Only filterAttributes displayed in Filters count. A filter matches when its
				// basedOnReference has the same entity id and type as this element's
				// attributeReference.
				return filterLevel.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;
		}
	}
}
