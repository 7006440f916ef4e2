/*
 * Switches a pattern-instance element between a free-style level and a grid level by rebuilding it
 * as the other kind. Exec reads the element's Type and picks one of two conversions. Each
 * conversion removes BaseElement from its parent and appends a new element of the other kind with
 * the same name and description. It then copies every descendant attribute and variable into a
 * single container under the new element and moves the element back to the original slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return null;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled whatever the command data or the element's current type.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The comparison is exact and case-sensitive, so every other Type value, grid or not,
			// takes the grid-to-free-style path.
			if (((PatternInstanceElement)BaseElement).Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement levelInstance = BaseElement.Parent;
			// The index is read before removal so the replacement can go back into the same slot
			// among its siblings.
			int index = BaseElement.Index;

			// BaseElement is still read after it leaves the tree; it serves only as the source for
			// the copies below.
			levelInstance.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = levelInstance.Children.AddNewElement("levelFreeStyle");

			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			var attributes = levelFreeStyle.Children.AddNewElement("attributes");

			// For example, a level named "Main" gives a container named "Converted_Main_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// ".//attribute" matches attributes at any depth, so nested ones all land flat in the
			// one container.
			BaseElement.SelectElements(".//attribute").ForEach(delegate (PatternInstanceElement att)
			{
				attributes.Children.AddElement(att.CreateClone(attributes));
			});

			// Variables are rebuilt rather than cloned, so only the fourteen attributes listed are
			// carried over, while their child elements are cloned whole.
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");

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

				variable.Children.ForEach(delegate(PatternInstanceElement ch)
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// The new element was appended at the end of the children, so this returns it to the
			// removed element's position.
			levelInstance.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelInstance = BaseElement.Parent;
			int index = BaseElement.Index;

			levelInstance.Children.Remove(BaseElement);

			PatternInstanceElement levelGrid = levelInstance.Children.AddNewElement("levelGrid");

			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// The container is whatever first child AddNewElement gave the new grid; it is null if
			// the grid starts with no children.
			var columns = levelGrid.Children.FirstOrDefault();

			BaseElement.SelectElements(".//attribute").ForEach(delegate (PatternInstanceElement att)
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});

			// This mirrors the grid-to-free-style loop, but variables go into the grid's first
			// child instead of a new attributes element.
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");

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

				variable.Children.ForEach(delegate(PatternInstanceElement ch)
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// This restores the original position, as in the reverse conversion.
			levelInstance.Children.MoveElement(levelGrid, index);
		}
	}
}
