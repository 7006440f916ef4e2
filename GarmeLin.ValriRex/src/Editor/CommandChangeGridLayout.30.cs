/*
 * Toggles a pattern element between a grid level and a free-style level by building a replacement
 * sibling and putting it where the original was. Exec picks the direction from BaseElement.Type.
 * Each conversion removes the original from its parent, adds the new element and copies name and
 * description. It then clones every descendant attribute, rebuilds each descendant variable and
 * moves the new element back to the original index. BaseElement is still read after its removal,
 * so its attributes and descendants must stay reachable.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override Image Image => null;

		/// <summary>
		/// The command is enabled whatever the selected element's type is.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any Type other than exactly "LevelFreeStyle" takes the grid-to-free-style path.
			if (BaseElement.Type != "LevelFreeStyle")
			{
				ConvertGridToFreeStyle();
			}
			else
			{
				ConvertFreeStyleToGrid();
			}
		}

		void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = BaseElement.Parent;

			// The index is captured before removal so the new element can be returned to the same
			// slot. For example, an element at index 2 goes back to index 2 wherever AddNewElement
			// placed the replacement.
			int index = BaseElement.Index;

			parent.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// The container is named from the original, so a level named "Orders" gives
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			//Attributes
			BaseElement.SelectElements(".//attribute").ForEach(att =>
			{
				attributes.Children.AddElement(att.CreateClone(attributes));
			});

			foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))
			{
				//Variables
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				// Only the attributes listed here are carried over, and any other attribute on the
				// source variable is dropped.
				newVar.Attributes["name"] = var.Attributes["name"];
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];

				//Children of variable
				var.Children.ForEach(ch =>
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// Puts the free-style level at the index the grid held.
			parent.Children.MoveElement(levelFreeStyle, index);
		}

		void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = BaseElement.Parent;

			int index = BaseElement.Index;

			parent.Children.Remove(BaseElement);

			PatternInstanceElement grid = parent.Children.AddNewElement("levelGrid");
			grid.Attributes["name"] = BaseElement.Attributes["name"];
			grid.Attributes["description"] = BaseElement.Attributes["description"];

			// The new grid's first child receives every attribute and variable, so the grid must
			// already have a child after AddNewElement.
			PatternInstanceElement columns = grid.Children.FirstOrDefault();

			BaseElement.SelectElements(".//attribute").ForEach(att =>
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});

			// Variables are rebuilt the same way as in the free-style conversion, but under the
			// grid's first child.
			foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = var.Attributes["name"];
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];

				var.Children.ForEach(ch =>
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// Puts the grid at the index the free-style level held.
			parent.Children.MoveElement(grid, index);
		}
	}
}
