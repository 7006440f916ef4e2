/*
 * Toggles a pattern-instance element between the free-style and grid level layouts as an editor
 * command. Exec reads the element's Type and runs one of two mirror conversions. Each conversion
 * detaches the element from its parent and appends a replacement of the other kind. It then copies
 * the name and description, and copies every nested attribute and variable into one container in
 * the replacement. Finally it moves the replacement back to the old element's position.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Plugins.Editor;
using GarmeLin.ValriRex.Resources;
using LanviRa.Resources;
#endregion


namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override System.Drawing.Image Image
		{
			// No icon is supplied, so only the Text caption shows.
			get { return null; }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Always enabled, whatever the element or the cmdData.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement formInstance = (PatternInstanceElement)BaseElement;
			// The comparison is ordinal and case-sensitive, so any other Type value takes the
			// grid-to-free-style path.
			if (formInstance.Type == "LevelFreeStyle")
			{
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}
		}

		void ConvertGridToFreeStyle()
		{
			PatternInstanceElement levelGrid = (PatternInstanceElement)BaseElement;
			PatternInstanceElement newElemParent = levelGrid.Parent;
			// The index is read before removal, because afterwards the element no longer has a
			// position in the parent.
			int index = levelGrid.Index;
			// The detached element is still read below as the source of every copied value.
			newElemParent.Children.Remove(levelGrid);
			PatternInstanceElement levelFreeStyle = newElemParent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = levelGrid.Attributes["name"];
			levelFreeStyle.Attributes["description"] = levelGrid.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// A grid named "Orders" gives a container named "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", levelGrid.Attributes["name"]);
			// The descendant path finds attribute elements at any depth, and each is cloned under
			// the one new container. Nesting from the grid is therefore flattened.
			levelGrid.SelectElements(".//attribute").ForEach(att => { attributes.Children.AddElement(att.CreateClone(attributes)); });

			// Variables are rebuilt rather than cloned, so only the attributes listed here carry
			// over. Their child elements are cloned whole.
			levelGrid.SelectElements(".//variable").ForEach(att =>
				{
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = att.Attributes["name"];
				newVar.Attributes["basedOn"] = att.Attributes["basedOn"];
				newVar.Attributes["description"] = att.Attributes["description"];
				newVar.Attributes["visible"] = att.Attributes["visible"];
				newVar.Attributes["noSkip"] = att.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = att.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = att.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = att.Attributes["alternateText"];
				newVar.Attributes["format"] = att.Attributes["format"];
				newVar.Attributes["datePicker"] = att.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = att.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
				att.Children.ForEach(ch => { newVar.Children.AddElement(ch.CreateClone(newVar)); });
				}
			);

			// AddNewElement appended the new level at the end, so it goes back to the saved slot.
			// For example, an element at index 2 of 5 leaves 4 siblings, the new one lands at
			// index 4 and is moved to 2.
			newElemParent.Children.MoveElement(levelFreeStyle, index);
		}

		void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)BaseElement;
			PatternInstanceElement newElemParent = levelFreeStyle.Parent;
			int index = levelFreeStyle.Index;
			newElemParent.Children.Remove(levelFreeStyle);
			PatternInstanceElement levelGrid = newElemParent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = levelFreeStyle.Attributes["name"];
			levelGrid.Attributes["description"] = levelFreeStyle.Attributes["description"];

			// The copied items go into the first child of the new grid element, instead of a newly
			// created container as in the opposite conversion.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
			// As in the other direction, attributes from any depth end up side by side in one
			// container.
			levelFreeStyle.SelectElements(".//attribute").ForEach(att => { columns.Children.AddElement(att.CreateClone(columns)); });

			levelFreeStyle.SelectElements(".//variable").ForEach(att =>
				{
					PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
					newVar.Attributes["name"] = att.Attributes["name"];
					newVar.Attributes["basedOn"] = att.Attributes["basedOn"];
					newVar.Attributes["description"] = att.Attributes["description"];
					newVar.Attributes["visible"] = att.Attributes["visible"];
					newVar.Attributes["noSkip"] = att.Attributes["noSkip"];
					newVar.Attributes["readOnly"] = att.Attributes["readOnly"];
					newVar.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
					newVar.Attributes["tooltip"] = att.Attributes["tooltip"];
					newVar.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
					newVar.Attributes["alternateText"] = att.Attributes["alternateText"];
					newVar.Attributes["format"] = att.Attributes["format"];
					newVar.Attributes["datePicker"] = att.Attributes["datePicker"];
					newVar.Attributes["themeClass"] = att.Attributes["themeClass"];
					newVar.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
					att.Children.ForEach(ch => { newVar.Children.AddElement(ch.CreateClone(newVar)); });
				}
			);

			// This restores the original sibling order in the same way as the grid-to-free-style
			// conversion.
			newElemParent.Children.MoveElement(levelGrid, index);
		}
	}
}
