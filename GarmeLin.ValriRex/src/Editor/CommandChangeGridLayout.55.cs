/*
 * Swaps a pattern-instance level between a free-style layout and a grid layout. It builds a
 * replacement element under the same parent and copies over the name, the description, every
 * nested attribute element and every nested variable. It then moves the replacement back to the
 * old level's position. Exec picks the direction from the selected element's Type, and both
 * conversions follow the same order of steps.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{

		/********** Name and image *********/

		public override string Text { get { return Messages.CmdChangeGridLayout; } }
		/// <summary>
		/// No icon is supplied, so the command shows only its text.
		/// </summary>
		public override Image Image { get { return null; } }

		/********** Methods *********/
		public override void Query(CommandData cmdData, CommandStatus status) 
		{
			// The command is enabled in every case, whatever element or command data is given.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only a Type of exactly "LevelFreeStyle" becomes a grid; any other type is converted
			// to free style.
			if(this.BaseElement.Type == "LevelFreeStyle")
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
			PatternInstanceElement parentLevel = this.BaseElement.Parent as PatternInstanceElement;
			// The index is read before Remove so the replacement can later go back into the same
			// slot.
			int indexLevel = this.BaseElement.Index;
			parentLevel.Children.Remove(this.BaseElement);

			// Level FreeStyle
			PatternInstanceElement newLevelFreeStyle = parentLevel.Children.AddNewElement("levelFreeStyle");
			newLevelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			newLevelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

			// Attributes
			PatternInstanceElement levelFreeStyleAttributes = newLevelFreeStyle.Children.AddNewElement("attributes");
			// For a level named "Orders", the new attributes group is named
			// "Converted_Orders_FromGrid".
			levelFreeStyleAttributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			// The ".//attribute" selection takes attribute elements at any depth below the old
			// level and flattens them into this one group. Each clone is created for the new group
			// before it is added.
			this.BaseElement.SelectElements(".//attribute").ForEach(att => levelFreeStyleAttributes.Children.AddElement(att.CreateClone(levelFreeStyleAttributes)));

			// Variables
			foreach(PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
			{
				// Only the fourteen properties listed below are copied onto the rebuilt variable;
				// any other property of the source variable is not carried over.
				PatternInstanceElement newVar = levelFreeStyleAttributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				// The variable's child elements are copied as clones that belong to the new
				// variable.
				variable.Children.ForEach(child => newVar.Children.AddElement(child.CreateClone(newVar)));
			}

			// Reposition
			parentLevel.Children.MoveElement(newLevelFreeStyle, indexLevel);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parentLevel = this.BaseElement.Parent as PatternInstanceElement;
			int indexLevel = this.BaseElement.Index;
			parentLevel.Children.Remove(this.BaseElement);

			// Level Grid
			PatternInstanceElement newLevelGrid = parentLevel.Children.AddNewElement("levelGrid");
			newLevelGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
			newLevelGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

			// Attributes and Columns
			PatternInstanceElement levelGridColumns = newLevelGrid.Children.FirstOrDefault();

			// As in the grid-to-free-style direction, nested attribute elements at any depth end
			// up side by side in one container.
			this.BaseElement.SelectElements(".//attribute").ForEach(att => levelGridColumns.Children.AddElement(att.CreateClone(levelGridColumns)));

			// Variable
			foreach(PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = levelGridColumns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(child => newVar.Children.AddElement(child.CreateClone(newVar)));
			}

			// Reposition
			parentLevel.Children.MoveElement(newLevelGrid, indexLevel);
		}
	}
}
