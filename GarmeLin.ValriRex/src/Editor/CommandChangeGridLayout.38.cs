/*
 * Swaps a pattern instance element between a free-style level and a grid level, in either
 * direction. Exec picks the direction from BaseElement's type, and each conversion follows the
 * same steps. It detaches BaseElement from its parent, adds a new level element and copies over
 * name and description. It then clones every descendant attribute element and rebuilds every
 * descendant variable under one container. Finally it moves the new level back to the original
 * position.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;
		public override Image Image => null;

		/// <summary>
		/// The command is reported as enabled for every element, with no check on BaseElement's
		/// type.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only a type of exactly "LevelFreeStyle" goes to a grid; every other type takes the
			// free-style branch.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
			// The index is read before removal so the new level can later take the same sibling
			// slot.
			int oldIndex = BaseElement.Index;

			// Remove grid and its childrens
			parent.Children.Remove((PatternInstanceElement)BaseElement);

			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			// BaseElement is already detached here but is still read as the source for every value
			// copied below.
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// For example, a source named "Orders" gives a container named
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Variables found at any depth are rebuilt flat under the single attributes container.
			// Only the attributes listed below are copied; the variable's own children are cloned
			// whole.
			foreach (PatternInstanceElement grid in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				PatternInstanceElement variable = attributes.Children.AddNewElement("variable");
				variable.Attributes["name"] = grid.Attributes["name"];
				variable.Attributes["basedOn"] = grid.Attributes["basedOn"];
				variable.Attributes["description"] = grid.Attributes["description"];
				variable.Attributes["visible"] = grid.Attributes["visible"];
				variable.Attributes["noSkip"] = grid.Attributes["noSkip"];
				variable.Attributes["readOnly"] = grid.Attributes["readOnly"];
				variable.Attributes["inviteMessage"] = grid.Attributes["inviteMessage"];
				variable.Attributes["tooltip"] = grid.Attributes["tooltip"];
				variable.Attributes["contextualHelpValue"] = grid.Attributes["contextualHelpValue"];
				variable.Attributes["alternateText"] = grid.Attributes["alternateText"];
				variable.Attributes["format"] = grid.Attributes["format"];
				variable.Attributes["datePicker"] = grid.Attributes["datePicker"];
				variable.Attributes["themeClass"] = grid.Attributes["themeClass"];
				variable.Attributes["descriptionThemeClass"] = grid.Attributes["descriptionThemeClass"];
				// Each child is cloned with the new variable as its parent, so the copies belong
				// to the new tree.
				grid.Children.ForEach(ch => variable.Children.AddElement(ch.CreateClone(variable)));
			}

			// AddNewElement appended the level at the end; moving it to oldIndex puts it where the
			// removed element was.
			parent.Children.MoveElement(levelFreeStyle, oldIndex);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
			int oldIndex = BaseElement.Index;

			// Remove levelFreeStyle and its childrens
			parent.Children.Remove((PatternInstanceElement)BaseElement);

			PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// This takes whatever first child levelGrid holds right after creation. If it has
			// none, FirstOrDefault gives null and the next line throws.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

			// As in the other direction, variables at any depth are flattened, here into columns.
			foreach (PatternInstanceElement variable in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				var newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			// The grid level replaces the free-style level at its former position among the
			// siblings.
			parent.Children.MoveElement(levelGrid, oldIndex);
		}
	}
}
