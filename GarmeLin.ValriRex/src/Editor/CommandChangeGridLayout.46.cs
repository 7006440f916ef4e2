/*
 * Swaps a pattern level between a grid layout and a free-style layout by building a new sibling
 * element in place of the selected one. Exec picks the direction from the element's type, and both
 * converters follow the same sequence: detach the old element, create the replacement, copy the
 * name and description, clone attributes, rebuild variables, then move the replacement to the old
 * position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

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

		public override Image Image
		{
			get
			{
				// No icon; the command shows only its text.
				return null;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Enabled for every element, with no check of its type.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only a type of exactly "LevelFreeStyle" goes to grid; any other type, including a
			// grid, goes to free style.
			if (BaseElement.Type == "LevelFreeStyle")
			{
				ConvertFreeStyleToGrid();
				return;
			}
			ConvertGridToFreeStyle();
		}

		/// <summary>
		/// The old element is detached before anything is built, so an exception later on leaves
		/// the parent without it.
		/// </summary>
		private void ConvertGridToFreeStyle()
		{
			//CREATE NEW FREE STYLE LEVEL WITH THE NEEDED BASIC PROPERTIES
			PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
			// The position is captured before removal because it is needed at the end to put the
			// new level back in the same slot.
			int index = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement newLevel = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			// BaseElement is still held after removal, so its properties stay readable while the
			// new level is filled.
			newLevel.Attributes["name"] = BaseElement.Attributes["name"];
			newLevel.Attributes["description"] = BaseElement.Attributes["description"];
			//MOVE ELEMENTS TO FREE STYLE COLLECTION
			PatternInstanceElement newAttributes = (PatternInstanceElement)newLevel.Children.AddNewElement("attributes");
			// A grid named "Orders" yields an attributes group named "Converted_Orders_FromGrid".
			newAttributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// The ".//attribute" selection reaches attributes at any depth, so nested ones end up
			// flattened into this single group.
			BaseElement.SelectElements(".//attribute").ForEach(
				att => newAttributes.Children.AddElement(att.CreateClone(newAttributes))
			);
			//PRESERVE COMMON PROPERTIES
			foreach (var oldVar in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned, so only the properties listed below
				// carry over; any others are dropped.
				PatternInstanceElement newVar = (PatternInstanceElement)newAttributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = oldVar.Attributes["name"];
				newVar.Attributes["basedOn"] = oldVar.Attributes["basedOn"];
				newVar.Attributes["description"] = oldVar.Attributes["description"];
				newVar.Attributes["visible"] = oldVar.Attributes["visible"];
				newVar.Attributes["noSkip"] = oldVar.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = oldVar.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = oldVar.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = oldVar.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = oldVar.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = oldVar.Attributes["alternateText"];
				newVar.Attributes["format"] = oldVar.Attributes["format"];
				newVar.Attributes["datePicker"] = oldVar.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = oldVar.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = oldVar.Attributes["descriptionThemeClass"];
				// Child elements of each variable are cloned whole under the new variable.
				oldVar.Children.ForEach(
					ch => newVar.Children.AddElement(ch.CreateClone(newVar))
				);
			}
			// Puts the new level at the index the removed element held.
			parent.Children.MoveElement(newLevel, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
			int index = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement newGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			newGrid.Attributes["name"] = BaseElement.Attributes["name"];
			newGrid.Attributes["description"] = BaseElement.Attributes["description"];
			//MOVE ATTRIBUTES TO NEW GRID
			PatternInstanceElement newColumns = newGrid.Children.FirstOrDefault();
			// Every attribute found at any depth of the free-style level becomes a column.
			BaseElement.SelectElements(".//attribute").ForEach(
				att => newColumns.Children.AddElement(att.CreateClone(newColumns))
			);
			//PRESERVE COMMON PROPERTIES
			foreach (var oldVar in BaseElement.SelectElements(".//variable"))
			{
				// These are the same fourteen properties as in the grid-to-free-style path; keep
				// both lists in step.
				PatternInstanceElement newVar = (PatternInstanceElement)newColumns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = oldVar.Attributes["name"];
				newVar.Attributes["basedOn"] = oldVar.Attributes["basedOn"];
				newVar.Attributes["description"] = oldVar.Attributes["description"];
				newVar.Attributes["visible"] = oldVar.Attributes["visible"];
				newVar.Attributes["noSkip"] = oldVar.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = oldVar.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = oldVar.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = oldVar.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = oldVar.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = oldVar.Attributes["alternateText"];
				newVar.Attributes["format"] = oldVar.Attributes["format"];
				newVar.Attributes["datePicker"] = oldVar.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = oldVar.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = oldVar.Attributes["descriptionThemeClass"];
				oldVar.Children.ForEach(
					ch => newVar.Children.AddElement(ch.CreateClone(newVar))
				);
			}
			// Puts the new grid at the index the removed free-style level held.
			parent.Children.MoveElement(newGrid, index);
		}
	}
}
