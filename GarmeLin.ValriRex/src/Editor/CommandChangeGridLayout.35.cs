/*
 * Swaps a pattern instance element between a grid level and a free-style level, putting the new
 * element in its place under the same parent. Exec picks the direction from the base element's
 * Type. Each conversion removes the base element and adds a new sibling with the same name and
 * description. It then copies every descendant attribute element and rebuilds each descendant
 * variable from a fixed set of properties plus cloned children. Finally it moves the new element
 * to the original index. BaseElement is still read after its removal, as the source of names,
 * attributes and subtree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;
		public override Image Image => null;

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled in every case; neither the command data nor the element type
			// is checked.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any Type other than exactly "LevelFreeStyle" takes the grid-to-free-style path.
			if (BaseElement.Type != "LevelFreeStyle")
				ConvertGridToFreeStyle();
			else
				ConvertFreeStyleToGrid();
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			// The index is captured before removal so the replacement can go back to the same
			// slot. For example, an element at index 2 is removed, the new element is added to the
			// parent's children, and MoveElement then puts it at 2.
			int gridIndex = BaseElement.Index;

			parent.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// For a grid named "Orders", this gives "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// The ".//attribute" query matches at any depth, so attributes from nested parts of
			// the grid all land directly under the one new attributes element.
			BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Only the properties set below are carried over to the new variable; any other
				// property on the source variable is not copied.
				PatternInstanceElement freeStyleVariable = attributes.Children.AddNewElement("variable");
				freeStyleVariable.Attributes["name"] = variable.Attributes["name"];
				freeStyleVariable.Attributes["basedOn"] = variable.Attributes["basedOn"];
				freeStyleVariable.Attributes["description"] = variable.Attributes["description"];
				freeStyleVariable.Attributes["visible"] = variable.Attributes["visible"];
				freeStyleVariable.Attributes["noSkip"] = variable.Attributes["noSkip"];
				freeStyleVariable.Attributes["readOnly"] = variable.Attributes["readOnly"];
				freeStyleVariable.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				freeStyleVariable.Attributes["tooltip"] = variable.Attributes["tooltip"];
				freeStyleVariable.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];

				freeStyleVariable.Attributes["alternateText"] =
					variable.Attributes["alternateText"];
				freeStyleVariable.Attributes["format"] =
					variable.Attributes["format"];
				freeStyleVariable.Attributes["datePicker"] = variable.Attributes["datePicker"];
				freeStyleVariable.Attributes["themeClass"] =
					variable.Attributes["themeClass"];
				freeStyleVariable.Attributes["descriptionThemeClass"] =
					variable.Attributes["descriptionThemeClass"];
				// Each child is cloned with the new variable as its parent, so the copies belong
				// to the new tree.
				variable.Children.ForEach(ch => freeStyleVariable.Children.AddElement(ch.CreateClone(freeStyleVariable)));
			}

			parent.Children.MoveElement(levelFreeStyle, gridIndex);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			int gridIndex = BaseElement.Index;

			parent.Children.Remove(BaseElement);

			PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// The column container is the first child the new levelGrid already has after
			// AddNewElement. Unlike the free-style path, no container is added here.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

			// As in the other direction, attributes from every depth of the free-style level are
			// flattened into the single columns container.
			BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Each free-style variable becomes a variable element among the grid's columns,
				// with the same property set copied.
				PatternInstanceElement column = columns.Children.AddNewElement("variable");
				column.Attributes["name"] = variable.Attributes["name"];
				column.Attributes["basedOn"] = variable.Attributes["basedOn"];
				column.Attributes["description"] = variable.Attributes["description"];
				column.Attributes["visible"] = variable.Attributes["visible"];
				column.Attributes["noSkip"] = variable.Attributes["noSkip"];
				column.Attributes["readOnly"] = variable.Attributes["readOnly"];
				column.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				column.Attributes["tooltip"] = variable.Attributes["tooltip"];
				column.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				column.Attributes["alternateText"] = variable.Attributes["alternateText"];
				column.Attributes["format"] = variable.Attributes["format"];

				column.Attributes["datePicker"] = variable.Attributes["datePicker"];
				column.Attributes["themeClass"] = variable.Attributes["themeClass"];
				column.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(ch => column.Children.AddElement(ch.CreateClone(column)));
			}

			// The new grid goes back to the index the free-style element had before it was
			// removed.
			parent.Children.MoveElement(levelGrid, gridIndex);
		}
	}
}
