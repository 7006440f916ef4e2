/*
 * Adds a filter entry for an attribute from the pattern editor, when the command is invoked on an
 * element whose parent is an "Attributes" node under a WorkWith or SubWorkWith element. Query
 * shows the command only in that position, and enables it only if no filterAttribute shown in
 * Filters already refers to the same attribute. Exec finds the grandparent's "Filter" child, or
 * creates one, and appends a filterAttribute to it. It then fills that entry from the attribute's
 * name, control type and data type.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	using System.Collections.Generic;
	using Jalnora.Common.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using CommonIcons = LanviRa.Resources.Icons;
	
	using GarmeLin.GarroTix.Resources;

	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{
			get { return CommonIcons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			Attribute attribute = null;

			PatternInstanceElement filterElement = null;

			if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
			{
				filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			}

			// A filter element is created only when none exists and the grandparent is WorkWith or
			// SubWorkWith; any other grandparent leaves filterElement null and ends the command.
			if (filterElement == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					filterElement = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}

			if (filterElement == null)
			{
				return;
			}

			// Both early returns leave the instance unchanged, apart from a filter element that
			// may already have been added.
			attribute = BaseElement.Attributes["attribute"] as Attribute;

			if (attribute == null)
			{
				return;
			}

			PatternInstanceElement filterAttElement = filterElement.Children.AddNewElement("filterAttribute");

			filterAttElement.Attributes["name"] = attribute.Name;
			filterAttElement.Attributes["basedOn"] = attribute;

			// The hook runs before allValue and filterType are set, so those two assignments
			// overwrite any values an override gives them.
			ConfigureFilter(filterAttElement);

			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}

			// For example, a DATETIME attribute gets a DateRange filter.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
			{
				filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}

		/// <summary>
		/// Empty extension point for derived commands.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent.Type == "Attributes" && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				status.Enable(this.FilterExistsForAttribute() == false);
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		protected virtual bool FilterExistsForAttribute()
		{
			IEnumerable<KBObjectReference> currentFilterAttributeReferences = null;
			KBObjectReference attKey = null;

			PatternInstanceElement fire = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (fire == null)
			{
				return false;
			}

			attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

			// Only filterAttribute descendants whose displayIn is Filters count; entries without a
			// basedOnReference yield null and are skipped below.
			currentFilterAttributeReferences = ((IEnumerable<PatternInstanceElement>)fire.SelectElements("//filterAttribute"))
				.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters)
				.Select(f => f.Attributes["basedOnReference"] as KBObjectReference);

			// Two references match only when both entity key Id and Type are equal; a missing
			// attributeReference gives false.
			return attKey != null && currentFilterAttributeReferences.Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
