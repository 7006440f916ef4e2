/*
 * Toggles a pattern element between a free-style level and a grid level, rebuilding it at the same
 * place under its parent. Exec picks the direction from the base element's type. Each conversion
 * first removes the element from its parent and adds a new element of the other kind. It copies
 * the name and description, clones the attribute descendants and rebuilds the variable descendants
 * under one container. It then moves the new element back to the old index.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;

		public override	Image Image => null; 

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled for any command data, with no check on the selected element.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only an exact "LevelFreeStyle" type goes to grid; every other type, whatever its
			// case or kind, is converted to free style.
			if (this.BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		void ConvertGridToFreeStyle()
		{
			PatternInstanceElement elements = BaseElement.Parent as PatternInstanceElement;
			// The index is read before Remove so the new element, which is added after removal,
			// can be moved back into this slot at the end.
			int posInCategory = BaseElement.Index;

			// BaseElement still refers to the removed element, and every value copied below is
			// read from it.
			elements.Children.Remove(this.BaseElement);

			PatternInstanceElement freeSytyle = elements.Children.AddNewElement("levelFreeStyle");
			freeSytyle.Attributes["name"] = BaseElement.Attributes["name"];

			freeSytyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = freeSytyle.Children.AddNewElement("attributes");
			// For a source named Orders this gives Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid",BaseElement.Attributes["name"]);
			// The ".//attribute" search reaches any depth, so attributes from any nesting level
			// end up flat in this one attributes element.
			BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Variables are rebuilt, not cloned: only the attributes listed below carry over,
			// while all their children are cloned beneath the new variable.
			foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = var.Attributes["name"];

				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				var.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			// The element was added after the existing children, so this restores the captured
			// position.
			elements.Children.MoveElement(freeSytyle, posInCategory);
		}

		void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement elements = BaseElement.Parent as PatternInstanceElement;
			int posInCategory = BaseElement.Index;

			elements.Children.Remove(this.BaseElement);

			var freeSytyle = (PatternInstanceElement)(elements.Children.AddNewElement("levelGrid"));
			freeSytyle.Attributes["name"] = BaseElement.Attributes["name"];

			freeSytyle.Attributes["description"] = BaseElement.Attributes["description"];

			// The content goes into the first child that the new grid element already holds after
			// AddNewElement; no column is created here.
			PatternInstanceElement column = freeSytyle.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach(att => column.Children.AddElement(att.CreateClone(column)));

			// Variables are rebuilt the same way as in the other direction, but they go into the
			// column.
			foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = column.Children.AddNewElement("variable");
				newVar.Attributes["name"] = var.Attributes["name"];

				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				var.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			elements.Children.MoveElement(freeSytyle, posInCategory);
		}
	}
}
