/*
 * Toggles a selected pattern instance element between a free-style level and a grid level. Exec
 * reads the element's Type and picks the direction. Both conversions follow the same steps. They
 * record the element's index and remove it from its parent, then append a replacement sibling and
 * copy its name and description. Next they clone every nested attribute and rebuild every nested
 * variable under the new container. Finally they move the replacement back to the recorded index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;

using GarmeLin.ValriRex.Editor.Util;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdChangeGridLayout;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				// The command has no icon and is shown by its text alone.
				return null;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Enabled unconditionally, so Exec assumes BaseElement is a PatternInstanceElement
			// with a parent.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement element = BaseElement as PatternInstanceElement;

			string type = element.Type;
			// The match is exact and case-sensitive, and every other type takes the
			// grid-to-free-style path.
			if (type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement thisGrid = BaseElement as PatternInstanceElement;
			PatternInstanceElement parentLevel = thisGrid.Parent as PatternInstanceElement;
			// The index is captured before removal so the replacement can later be put back in the
			// same slot.
			int gridInPosition = thisGrid.Index;

			// Remove the grid, it is replaced by the LevelFreeStyle
			parentLevel.Children.Remove(thisGrid);

			// AddNewElement appends the new level after the remaining siblings, which is why it is
			// moved at the end.
			PatternInstanceElement levelFreeStyle = parentLevel.Children.AddNewElement("levelFreeStyle") as PatternInstanceElement;
			levelFreeStyle.Attributes["name"] = thisGrid.Attributes["name"];
			levelFreeStyle.Attributes["description"] = thisGrid.Attributes["description"];
			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes") as PatternInstanceElement;
			// For example, a grid named Orders yields an attributes group named
			// Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", thisGrid.Attributes["name"]);
			// The .//attribute query matches at any depth, so nested attributes are flattened into
			// this one group, each clone parented to it.
			thisGrid.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Convert columns to attributes
			foreach (PatternInstanceElement p in thisGrid.SelectElements(".//variable"))
			{
				// Only the attribute keys copied below carry over to the new variable, and any
				// other key on the source variable is not transferred.
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable") as PatternInstanceElement;
				newVar.Attributes["name"] = p.Attributes["name"];
				newVar.Attributes["basedOn"] = p.Attributes["basedOn"];
				newVar.Attributes["description"] = p.Attributes["description"];
				newVar.Attributes["visible"] = p.Attributes["visible"];
				newVar.Attributes["noSkip"] = p.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = p.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = p.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = p.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = p.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = p.Attributes["alternateText"];
				newVar.Attributes["format"] = p.Attributes["format"];
				newVar.Attributes["datePicker"] = p.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = p.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = p.Attributes["descriptionThemeClass"];

				// Child elements are deep-cloned with newVar as their parent rather than moved
				// from the removed grid.
				p.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			// Insert LevelFreeStyle in the same Grid position
			parentLevel.Children.MoveElement(levelFreeStyle, gridInPosition);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement thisLevel = BaseElement as PatternInstanceElement;
			PatternInstanceElement parentLevel = thisLevel.Parent as PatternInstanceElement;
			int levelInPosition = thisLevel.Index;

			// Remove the LevelFreeStyle, it is replaced by the grid
			parentLevel.Children.Remove(thisLevel);

			PatternInstanceElement levelGrid = parentLevel.Children.AddNewElement("levelGrid") as PatternInstanceElement;
			levelGrid.Attributes["name"] = thisLevel.Attributes["name"];
			levelGrid.Attributes["description"] = thisLevel.Attributes["description"];
			// The columns container is the first child the new grid already holds after
			// AddNewElement, and the attributes and variables below are added into it.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault() as PatternInstanceElement;
			// As in the other direction, attributes at any depth are flattened into the single
			// columns container.
			thisLevel.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

			// Convert attributes to columns
			foreach (PatternInstanceElement p in thisLevel.SelectElements(".//variable"))
			{
				// Each free-style variable becomes a grid column variable carrying the same fixed
				// set of attribute keys.
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable") as PatternInstanceElement;
				newVar.Attributes["name"] = p.Attributes["name"];
				newVar.Attributes["basedOn"] = p.Attributes["basedOn"];
				newVar.Attributes["description"] = p.Attributes["description"];
				newVar.Attributes["visible"] = p.Attributes["visible"];
				newVar.Attributes["noSkip"] = p.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = p.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = p.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = p.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = p.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = p.Attributes["alternateText"];
				newVar.Attributes["format"] = p.Attributes["format"];
				newVar.Attributes["datePicker"] = p.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = p.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = p.Attributes["descriptionThemeClass"];

				// Children are cloned under the new column rather than moved from the removed
				// level.
				p.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			//Insert LevelGrid in the same LevelFreeStyle position
			parentLevel.Children.MoveElement(levelGrid, levelInPosition);
		}
	}
}
