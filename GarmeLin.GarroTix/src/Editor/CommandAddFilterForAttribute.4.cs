/*
 * Adds a filter for the selected attribute of a WorkWith or SubWorkWith "Attributes" list,
 * creating the parent's Filter child first if it is missing. Query hides the command anywhere else
 * and disables it once a matching filter attribute exists. Exec adds the filterAttribute, calls
 * the ConfigureFilter hook, then applies defaults.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		#region IPatternCommand Members

		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute; }
		}
		public override System.Drawing.Image Image
		{
			get { return Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// Null-conditionals give null if any ancestor or child list is missing, so a lookup
			// failure falls through to the creation check.
			PatternInstanceElement filter = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

			if (filter == null && this.BaseElement.Parent.Type == "Attributes")
			{
				if (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith")
					filter = BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filter == null)
				return;

			Attribute att = BaseElement.Attributes["attribute"] as Attribute;

			if (att == null)
				return;

			PatternInstanceElement filterElement = filter.Children.AddNewElement("filterAttribute");

			filterElement.Attributes["name"] = att.Name + "_Filter";
			filterElement.Attributes["basedOn"] = att;
			// This runs before the allValue and filterType defaults below, so those defaults
			// replace any value an override sets for them.
			ConfigureFilter(filterElement);

			// A ControlType of 0 switches allValue on for the new filter.
			if (att.GetPropertyValue<int>("ControlType") == 0)
				filterElement.Attributes["allValue"] = true;

			// Only DATE and DATETIME attributes get a range filter; other types keep the default
			// filter type.
			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
				filterElement.Attributes["filterType"] = "DateRange";
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			//do nothing
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			// This is the same placement rule that Exec uses before creating a Filter element.
			if (this.BaseElement.Parent.Type != "Attributes" ||
				(this.BaseElement.Parent.Parent.Type != "WorkWith" && this.BaseElement.Parent.Parent.Type != "SubWorkWith"))
			{
				status.Visible(false);
				status.Enable(false);
				return;
			}

			status.Visible(true);

			status.Enable(!FilterExistsForAttribute());
		}

		protected virtual bool FilterExistsForAttribute()
		{

			PatternInstanceElement filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filter == null)
				return false;

			KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

			// Only entries whose displayIn is Both count. A match needs both the key Id and the
			// key Type to equal the selected attribute's key.
			return filter.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Both).
				Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);

		}
		
		#endregion
	}
}
