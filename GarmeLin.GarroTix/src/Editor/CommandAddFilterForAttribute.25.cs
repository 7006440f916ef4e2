/*
 * Adds a filter entry for the attribute selected in a pattern instance editor and places it under
 * the Filter node that sits beside the attribute's Attributes list. Query shows the command only
 * when that list belongs to a WorkWith or SubWorkWith element, and disables it once a displayed
 * filter already targets the same attribute. Exec reuses the existing Filter node or creates one,
 * then adds a filterAttribute based on the selected attribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.GarroTix.Resources;
using System.Linq;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdAddFilterForAttribute; } }
		public override System.Drawing.Image Image { get { return LanviRa.Resources.Icons.Filters.ToBitmap(); } }

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filters = null;
			if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
			{
				// Searches the siblings of the Attributes node, which are the children of its
				// parent.
				filters = BaseElement.Parent.Parent.Children.FirstOrDefault(f => f.Type == "Filter");
			}

			if (filters == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					// A new filter node is created only under WorkWith or SubWorkWith, which
					// matches the condition Query uses to show the command.
					filters = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}

			if (filters != null)
			{
				Attribute atrts = BaseElement.Attributes["attribute"] as Attribute;
				if (atrts != null)
				{
					PatternInstanceElement filterAttElement = filters.Children.AddNewElement("filterAttribute");
					filterAttElement.Attributes["name"] = atrts.Name;
					filterAttElement.Attributes["basedOn"] = atrts;
					// Runs after name and basedOn are set but before allValue and filterType, so
					// those later assignments win over anything a subclass sets for the same keys.
					ConfigureFilter(filterAttElement);
					if (atrts.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}

					if (atrts.Type == eDBType.DATE || atrts.Type == eDBType.DATETIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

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
			PatternInstanceElement filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filter != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filter attributes whose displayIn is displayFilter count. A match needs
				// both the entity key id and the type to equal those of the selected attribute's
				// reference.
				return filter.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.displayFilter).Select(f => (f.Attributes["basedOnReference"] as KBObjectReference)).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;
		}
	}
}
