/*
 * Toggles a layout element of a pattern instance between a free-style form and a grid form by
 * replacing it in its parent with a newly built element of the other kind. Exec picks the
 * direction from BaseElement.Type. Each conversion records the element's parent and index, removes
 * it, then adds a new layout and copies the name and description into it. It clones every
 * descendant attribute and rebuilds every descendant variable with a fixed set of values, then
 * moves the new layout back to the recorded index. BaseElement is still read after it has been
 * removed from the parent's children.
 */
#region Imports
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
#endregion

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				// The menu caption comes from the resource messages, not from a literal.
				return Messages.CmdChangeGridLayout;
			}
		}

		public override System.Drawing.Image Image
		{
			get 
			{ 
				// The command has no icon.
				return null; 
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is always enabled, whatever the element type or command data.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// This is an exact string comparison, so any other type value, including a differently
			// cased one, takes the grid-to-free-style branch.
			bool isFreeStyle = BaseElement.Type == "LevelFreeStyle";

			if (isFreeStyle)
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
			PatternInstanceElement parent = null;
			PatternInstanceElement convertedLayout = null;    // FreeStyle
			int newPosition = 0;

			parent = BaseElement.Parent;
			// The index is captured before removal so that the final move can put the replacement
			// in the same slot. For example, a layout at index 2 is removed, its replacement is
			// added, and then it is moved to 2.
			newPosition = BaseElement.Index;

			// Remove the old Grid layout
			parent.Children.Remove(BaseElement);

			convertedLayout = parent.Children.AddNewElement("levelFreeStyle");
			convertedLayout.Attributes["name"] = BaseElement.Attributes["name"];
			convertedLayout.Attributes["description"] = BaseElement.Attributes["description"];

			// In free-style, everything goes under one new attributes child named from the old
			// layout. For example, a layout named Orders gives Converted_Orders_FromGrid.
			PatternInstanceElement attributes = convertedLayout.Children.AddNewElement("attributes");
			attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// The .//attribute path matches attribute elements at any depth, so nested groups end
			// up flat in one container. Each clone is created for the new container.
			foreach (PatternInstanceElement att in BaseElement.SelectElements(".//attribute"))
				attributes.Children.AddElement(att.CreateClone(attributes));

			// Then move all the variables to the freestyle
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar;
				// Variables are rebuilt, not cloned: only the attribute values listed below are
				// carried over, and the variable's child elements are cloned one by one.
				newVar = attributes.Children.AddNewElement("variable");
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
				foreach (PatternInstanceElement att in variable.Children)
					newVar.Children.AddElement(att.CreateClone(newVar));
			}

			// This restores the position that was recorded before removal.
			parent.Children.MoveElement(convertedLayout, newPosition);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = null;
			PatternInstanceElement convertedLayout = null;    // grid
			int newPosition = 0;

			parent = BaseElement.Parent;
			newPosition = BaseElement.Index;

			// Remove the old FreeStyle layout
			parent.Children.Remove(BaseElement);

			convertedLayout = parent.Children.AddNewElement("levelGrid");
			convertedLayout.Attributes["name"] = BaseElement.Attributes["name"];
			convertedLayout.Attributes["description"] = BaseElement.Attributes["description"];

			// This relies on the new grid element already having a child to act as the column
			// container. FirstOrDefault gives null when it has none.
			PatternInstanceElement columns = convertedLayout.Children.FirstOrDefault();

			foreach (PatternInstanceElement att in BaseElement.SelectElements(".//attribute"))
				columns.Children.AddElement(att.CreateClone(columns));

			// Then move all the variables to the grid
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// The same fixed set of variable values is copied as in ConvertGridToFreeStyle.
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
				foreach (PatternInstanceElement att in variable.Children)
					newVar.Children.AddElement(att.CreateClone(newVar));
			}

			parent.Children.MoveElement(convertedLayout, newPosition);
		}
	}
}
