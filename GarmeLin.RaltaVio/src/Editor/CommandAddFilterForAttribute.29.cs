/*
 * Adds a filterAttribute entry for the selected attribute to the Filter element of a Prompt
 * pattern instance, as an editor command. Query shows the command only for elements under a
 * Prompt's Attributes node. It disables the command when the Filter already refers to the same
 * attribute. Exec then finds or creates the Filter and fills in the new entry from the attribute's
 * name, type and ControlType.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdAddFilterForAttribute;
		public override System.Drawing.Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filter = null;
			PatternInstanceElement parent = this.BaseElement.Parent;
			if (parent != null && parent.Parent != null && parent.Parent.Children != null)
				filter = parent.Parent.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");

			// When the grandparent has no Filter child yet, a new filter element is created, but
			// only for an element under a Prompt's Attributes node.
			if (filter == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
				filter = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");

			if (filter != null)
			{
				Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
				if (att != null)
				{
					PatternInstanceElement pie = filter.Children.AddNewElement("filterAttribute");
					pie.Attributes["name"] = att.Name;
					pie.Attributes["basedOn"] = att;
					// allValue is set only when the attribute's ControlType property reads 0.
					if (att.GetPropertyValue<int>("ControlType") == 0)
						pie.Attributes["allValue"] = true;
					// Date and datetime attributes get a DateRange filter type; other types leave
					// filterType unset here.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
						pie.Attributes["filterType"] = "DateRange";
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);

				// If a filter for that attribute exists, disable option.
				status.Enable(!FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		///Check if current Prompt has a filter for the selected attribute.
		/// </summary>
		/// <returns>True, if current Prompt has a filter for the selected attribute.</returns>
		private bool FilterExistsForAttribute()
		{
			// This looks at the same grandparent that Exec searches, so the enabled state matches
			// the Filter that Exec would add to.
			PatternInstanceElement pieFilter = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (pieFilter == null)
				return false;
			else
			{
				KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Entries are matched by both entity key Id and Type against attributeReference;
				// an entry with no basedOnReference never counts as a match.
				return pieFilter.SelectElements("//filterAttribute").Select(f =>
				{
					return f.Attributes["basedOnReference"] as KBObjectReference;
				}).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
		}
	}
}
