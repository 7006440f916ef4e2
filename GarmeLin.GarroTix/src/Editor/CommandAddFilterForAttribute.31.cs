/*
 * Adds a filter entry for the attribute node selected in the pattern editor. Query shows the
 * command only for nodes under an Attributes node whose parent is WorkWith or SubWorkWith, and
 * disables it once a matching filter attribute exists. Exec finds or creates the Filter sibling
 * and appends a filterAttribute based on the attribute. It then lets subclasses adjust that
 * attribute through ConfigureFilter and applies defaults.
 */
using System.Linq;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Resources;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				 return Messages.CmdAddFilterForAttribute;	
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return (Icons.Filters).ToBitmap();
			}
		}

		public override void Exec(CommandData cmdData)
		{
			//If the filter node exists then use it; if not create it.
			PatternInstanceElement filterElement = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			// A Filter node is created only under an Attributes node of a WorkWith or SubWorkWith;
			// anywhere else without an existing Filter, the command does nothing.
			if (filterElement == null && this.BaseElement.Parent.Type == "Attributes")
			{
				if (this.BaseElement.Parent.Parent.Type == "WorkWith")
					filterElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
				else if (this.BaseElement.Parent.Parent.Type == "SubWorkWith")
					filterElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			if (filterElement == null)
				return;

			Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
			if (att == null)
				return;

			PatternInstanceElement filterAttElement = filterElement.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = att.Name;
			filterAttElement.Attributes["basedOn"] = att;
			// ConfigureFilter is empty here, so subclasses can set extra properties before the
			// defaults below are applied.
			ConfigureFilter(filterAttElement);

			// A ControlType of 0 sets allValue to true, and DATE or DATETIME attributes get the
			// DateRange filter type.
			if (att.GetPropertyValue<int>("ControlType") == 0)
				filterAttElement.Attributes["allValue"] = true;
			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
				filterAttElement.Attributes["filterType"] = "DateRange";
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{ }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent.Type == "Attributes" &&
				(this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// Disabling while a match exists keeps the same attribute from being added twice.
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

			PatternInstanceElement filter = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c=>c.Type == "Filter");
			if (filter == null)
				return false;

			attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only filterAttribute descendants displayed in the Filter count, and they match on
			// the entity key's id and type rather than on object identity.
			return filter.SelectElements("//filterAttribute")
				.Where(f => ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filter)
				.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
				.Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
