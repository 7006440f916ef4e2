/*
 * Adds a filter entry for the attribute selected in a pattern instance editor, for attributes
 * listed under a WorkWith or SubWorkWith node. Exec looks for a Filter sibling of the Attributes
 * node and, failing that, creates a "filter" child there. It then appends a filterAttribute based
 * on the selected attribute. Query shows the command only in that position and disables it once a
 * filter-bar entry already refers to the same attribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Tasks;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
using System;
using System.Drawing;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddFilterForAttribute; }
		}

		public override Image Image
		{
			get
			{
				return Icons.Filters.ToBitmap();
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filterElement = null;

			PatternInstanceElement parent = BaseElement.Parent;

			// Looks two levels up, so the Filter node is searched among the siblings of the
			// Attributes container.
			if (parent != null && parent.Parent != null && parent.Parent.Children != null)
				filterElement = parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			// A new filter node is created only when none exists and the element sits under the
			// Attributes of a WorkWith or SubWorkWith.
			if (filterElement == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
					filterElement = BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filterElement == null)
				return;

			Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;

			if (attribute == null)
				return;

			var filterAttElement = filterElement.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = attribute.Name;
			filterAttElement.Attributes["basedOn"] = attribute;

			// Runs before the allValue and filterType defaults below, so those two values replace
			// anything an override sets for the same keys.
			ConfigureFilter(filterAttElement);

			if (attribute.GetPropertyValue<int>("ControlType") == 0)
				filterAttElement.Attributes["allValue"] = true;

			// Date and datetime attributes, and only these, get a range filter instead of the
			// default type.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
				filterAttElement.Attributes["filterType"] = "DateRange";
		}

		/// <summary>
		/// Does nothing here; subclasses can add settings to each new filter attribute.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes" &&
				(BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// Stays visible but is disabled when a matching filter already exists, which
				// prevents duplicate entries.
				status.Enable(!FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		/// Counts only filter attributes shown in the filter bar and matches the attribute by both
		/// entity key Id and Type.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

			var filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filterElement != null)
				return filterElement.SelectElements("//filterAttribute").Where(f => ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.FilterBar).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id &&
																																																												k.EntityKey.Type == attKey.EntityKey.Type);

			return false;
		}
	}
}
