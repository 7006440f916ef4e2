/*
 * Switches a selected pattern instance element between a grid level and a free-style level by
 * building a replacement sibling and dropping the original. Exec picks the direction from the
 * element's Type. Each conversion records the parent and position, detaches the element, and
 * creates the new element. It then copies the name, description, every nested attribute and a
 * rebuilt copy of every nested variable, and moves the new element back to the old position.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdChangeGridLayout; } }
		public override System.Drawing.Image Image { get { return null; } }

		/// <summary>
		/// Status is set to Disabled on every query, whatever command data is passed.
		/// </summary>
		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status) { status.State = CommandState.Disabled; }
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// Any type other than LevelFreeStyle is handled as the grid-to-free-style case.
			if (((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)BaseElement).Type != "LevelFreeStyle")
			{
				ConvertGridToFreeStyle();
			}
			else
			{
				ConvertFreeStyleToGrid();
			}
		}
		private void ConvertGridToFreeStyle()
		{
			// Parent and index are read before removal, because the position is needed at the end
			// to put the replacement in the same slot.
			PatternInstanceElement parent = ((PatternInstanceElement)BaseElement).Parent;
			int index = ((PatternInstanceElement)BaseElement).Index;
			// BaseElement is still referenced after removal, so its attributes and descendants can
			// still be read below.
			parent.Children.Remove((PatternInstanceElement)BaseElement);

			PatternInstanceElement newFreeStyle = parent.Children.AddNewElement("levelFreeStyle") as PatternInstanceElement;
			newFreeStyle.Attributes["name"] = ((PatternInstanceElement)BaseElement).Attributes["name"];
			
			newFreeStyle.Attributes["description"] = ((PatternInstanceElement)BaseElement).Attributes["description"];

			PatternInstanceElement attributesElement = newFreeStyle.Children.AddNewElement("attributes") as PatternInstanceElement;
			// For an element named Orders, the new group is named Converted_Orders_FromGrid.
			attributesElement.Attributes["name"] = string.Format("Converted_{0}_FromGrid", ((PatternInstanceElement)BaseElement).Attributes["name"]);
			
			// The .// path matches attribute elements at any depth, so nested ones are flattened
			// into this single group, each cloned with the group as its new parent.
			var attributes = ((PatternInstanceElement)BaseElement).SelectElements(".//attribute");
			attributes.ForEach(att => { attributesElement.Children.AddElement(att.CreateClone(attributesElement)); });
			
			attributes = ((PatternInstanceElement)BaseElement).SelectElements(".//variable");
			attributes.ForEach(att =>
				{
					// Variables are rebuilt rather than cloned: only the listed properties are
					// copied, and then each child of the source variable is cloned under the new
					// one.
					PatternInstanceElement variable = attributesElement.Children.AddNewElement("variable") as PatternInstanceElement;
					variable.Attributes["name"] = att.Attributes["name"];
					variable.Attributes["basedOn"] = att.Attributes["basedOn"];
					variable.Attributes["description"] = att.Attributes["description"];
					variable.Attributes["visible"] = att.Attributes["visible"];
					variable.Attributes["noSkip"] = att.Attributes["noSkip"];
					variable.Attributes["readOnly"] = att.Attributes["readOnly"];
					variable.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
					variable.Attributes["tooltip"] = att.Attributes["tooltip"];
					variable.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
					variable.Attributes["alternateText"] = att.Attributes["alternateText"];
					variable.Attributes["format"] = att.Attributes["format"];
					variable.Attributes["datePicker"] = att.Attributes["datePicker"];
					variable.Attributes["themeClass"] = att.Attributes["themeClass"];
					variable.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
					att.Children.ForEach(child => { variable.Children.AddElement(child.CreateClone(variable)); });
				});

			// The new element was appended at the end. For an original at index 2 among five
			// children, it sits at index 4 after the removal and append, and this moves it back to
			// 2.
			parent.Children.MoveElement(newFreeStyle, index);
		}
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = ((PatternInstanceElement)BaseElement).Parent;
			int index = ((PatternInstanceElement)BaseElement).Index;
			parent.Children.Remove((PatternInstanceElement)BaseElement);

			PatternInstanceElement newGrid = parent.Children.AddNewElement("levelGrid") as PatternInstanceElement;
			newGrid.Attributes["name"] = ((PatternInstanceElement)BaseElement).Attributes["name"];

			newGrid.Attributes["description"] = ((PatternInstanceElement)BaseElement).Attributes["description"];

			// All copied items go into the first child of the new grid, so the grid must already
			// hold a child right after it is created.
			PatternInstanceElement columns = newGrid.Children.FirstOrDefault();
			
			// As in the reverse conversion, attributes at any depth are cloned flat into that one
			// child.
			var attributes = ((PatternInstanceElement)BaseElement).SelectElements(".//attribute");
			attributes.ForEach(att => { columns.Children.AddElement(att.CreateClone(columns)); });
			
			attributes = ((PatternInstanceElement)BaseElement).SelectElements(".//variable");
			attributes.ForEach(att =>
				{
					PatternInstanceElement variable = columns.Children.AddNewElement("variable") as PatternInstanceElement;
					variable.Attributes["name"] = att.Attributes["name"];
					variable.Attributes["basedOn"] = att.Attributes["basedOn"];
					variable.Attributes["description"] = att.Attributes["description"];
					variable.Attributes["visible"] = att.Attributes["visible"];
					variable.Attributes["noSkip"] = att.Attributes["noSkip"];
					variable.Attributes["readOnly"] = att.Attributes["readOnly"];
					variable.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
					variable.Attributes["tooltip"] = att.Attributes["tooltip"];
					variable.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
					variable.Attributes["alternateText"] = att.Attributes["alternateText"];
					variable.Attributes["format"] = att.Attributes["format"];
					variable.Attributes["datePicker"] = att.Attributes["datePicker"];
					variable.Attributes["themeClass"] = att.Attributes["themeClass"];
					variable.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
					att.Children.ForEach(child => { variable.Children.AddElement(child.CreateClone(variable)); });
				});

			// This puts the grid back at the original element's position, in the same way as the
			// free-style conversion.
			parent.Children.MoveElement(newGrid, index);
		}
	}

}
