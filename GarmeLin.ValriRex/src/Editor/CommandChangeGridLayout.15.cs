/*
 * Swaps a pattern level element between a grid layout and a free-style layout as an editor
 * command. Exec chooses the direction from the element's type. Either conversion removes the
 * current element from its parent and builds a replacement under a new tag. It copies name and
 * description, then flattens every attribute and variable found beneath the old element into a
 * single container. Finally it moves the replacement back to the old element's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;

		public override System.Drawing.Image Image => null;

		/// <summary>
		/// The command is reported as enabled for every element, so Exec can run on either layout
		/// kind.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// This is an exact, case-sensitive string comparison, and any other type value is
			// converted as if it were a grid.
			if (this.BaseElement.Type == "LevelFreeStyle")
			{
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
			// The index is read before removal so the replacement can return to the same slot.
			// BaseElement stays readable after removal, which all the copying below relies on.
			int index = BaseElement.Index;
			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// For a level named Orders, the container is named Converted_Orders_FromGrid.
			attributes.Attributes["name"] = $"Converted_{BaseElement.Attributes["name"]}_FromGrid";

			// ".//attribute" matches at any depth, so nested attributes end up side by side in one
			// flat list. They all come before the variables, whatever their original interleaving
			// was.
			this.BaseElement.SelectElements(".//attribute").ForEach(att =>
				attributes.Children.AddElement(att.CreateClone(attributes)));

			// Variables are rebuilt rather than cloned, so only the fourteen attributes listed
			// below carry over, along with clones of each variable's children.
			foreach (PatternInstanceElement varHook in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = varHook.Attributes["name"];
				newVar.Attributes["basedOn"] = varHook.Attributes["basedOn"];
				newVar.Attributes["description"] = varHook.Attributes["description"];
				newVar.Attributes["visible"] = varHook.Attributes["visible"];
				newVar.Attributes["noSkip"] = varHook.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = varHook.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = varHook.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = varHook.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = varHook.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = varHook.Attributes["alternateText"];
				newVar.Attributes["format"] = varHook.Attributes["format"];
				newVar.Attributes["datePicker"] = varHook.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = varHook.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = varHook.Attributes["descriptionThemeClass"];
				varHook.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			// The new element is moved to the index the removed element held, keeping sibling
			// order intact.
			parent.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			{
				PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
				int index = BaseElement.Index;
				parent.Children.Remove(this.BaseElement);
				PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
				levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
				levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
				// This relies on the freshly added levelGrid already having a first child to hold
				// the copies. If it has none, FirstOrDefault returns null and the clone step below
				// throws.
				PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
				this.BaseElement.SelectElements(".//attribute").ForEach(att =>
					columns.Children.AddElement(att.CreateClone(columns)));

				// Each variable is rebuilt the same way as in ConvertGridToFreeStyle, but here it
				// is placed inside the grid's first child.
				foreach (PatternInstanceElement varHook in this.BaseElement.SelectElements(".//variable"))
				{
					PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
					newVar.Attributes["name"] = varHook.Attributes["name"];
					newVar.Attributes["basedOn"] = varHook.Attributes["basedOn"];
					newVar.Attributes["description"] = varHook.Attributes["description"];
					newVar.Attributes["visible"] = varHook.Attributes["visible"];
					newVar.Attributes["noSkip"] = varHook.Attributes["noSkip"];
					newVar.Attributes["readOnly"] = varHook.Attributes["readOnly"];
					newVar.Attributes["inviteMessage"] = varHook.Attributes["inviteMessage"];
					newVar.Attributes["tooltip"] = varHook.Attributes["tooltip"];
					newVar.Attributes["contextualHelpValue"] = varHook.Attributes["contextualHelpValue"];
					newVar.Attributes["alternateText"] = varHook.Attributes["alternateText"];
					newVar.Attributes["format"] = varHook.Attributes["format"];
					newVar.Attributes["datePicker"] = varHook.Attributes["datePicker"];
					newVar.Attributes["themeClass"] = varHook.Attributes["themeClass"];
					newVar.Attributes["descriptionThemeClass"] = varHook.Attributes["descriptionThemeClass"];
					varHook.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
				}
				// As in the opposite conversion, the grid takes the removed element's position
				// among its siblings.
				parent.Children.MoveElement(levelGrid, index);
			}
		}
	}
}
