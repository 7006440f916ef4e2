/*
 * Toggles a pattern level between a grid layout and a free-style layout by swapping the selected
 * element for a new element of the other kind at the same sibling position. Exec picks the
 * direction from the element's type. Each conversion keeps the name and description, clones every
 * nested attribute element and rebuilds every nested variable, then moves the new element into the
 * old slot.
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
				// No icon is supplied for this command.
				return null;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled in every case; neither the command data nor the element is
			// inspected.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than LevelFreeStyle is treated as a grid and converted to free style.
			if(BaseElement.Type == "LevelFreeStyle")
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
			PatternInstanceElement parent = BaseElement.Parent;
			// The index is read before removal so the replacement can later be put back into the
			// same sibling slot.
			int currentPosition = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			// BaseElement is no longer among the parent's children but is still read as the source
			// for every value copied below.
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			PatternInstanceElement referencedAttributesTree = levelFreeStyle.Children.AddNewElement("attributes");
			// For a grid named Orders this gives Converted_Orders_FromGrid.
			referencedAttributesTree.Attributes["name"] = String.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// The .// path collects attribute elements at any depth, so nested ones end up side by
			// side in the one container; each is cloned with the container as its new parent.
			BaseElement.SelectElements(".//attribute").ForEach(att => referencedAttributesTree.Children.AddElement(att.CreateClone(referencedAttributesTree)));
			var variables = BaseElement.SelectElements(".//variable");
			foreach (var item in variables)
			{
				// Variables are rebuilt rather than cloned: only the fourteen properties below are
				// carried over, while the source variable's children are cloned as they are.
				PatternInstanceElement newVar = referencedAttributesTree.Children.AddNewElement("variable");
				newVar.Attributes["name"] = item.Attributes["name"];
				newVar.Attributes["basedOn"] = item.Attributes["basedOn"];
				newVar.Attributes["description"] = item.Attributes["description"];
				newVar.Attributes["visible"] = item.Attributes["visible"];
				newVar.Attributes["noSkip"] = item.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = item.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = item.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = item.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = item.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = item.Attributes["alternateText"];
				newVar.Attributes["format"] = item.Attributes["format"];
				newVar.Attributes["datePicker"] = item.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = item.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = item.Attributes["descriptionThemeClass"];
				item.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}
			// Moving last puts the finished free-style level where the grid stood, keeping its
			// siblings' order.
			parent.Children.MoveElement(levelFreeStyle, currentPosition);
		}


		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			int currentPosition = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			// The columns go into the first child of the new levelGrid, not into a container this
			// method creates.
			PatternInstanceElement gridColumns = levelGrid.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach(att => gridColumns.Children.AddElement(att.CreateClone(gridColumns)));
			var variables = BaseElement.SelectElements(".//variable");
			foreach (var item in variables)
			{
				// Same property-by-property copy as in ConvertGridToFreeStyle.
				PatternInstanceElement newVar = gridColumns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = item.Attributes["name"];
				newVar.Attributes["basedOn"] = item.Attributes["basedOn"];
				newVar.Attributes["description"] = item.Attributes["description"];
				newVar.Attributes["visible"] = item.Attributes["visible"];
				newVar.Attributes["noSkip"] = item.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = item.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = item.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = item.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = item.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = item.Attributes["alternateText"];
				newVar.Attributes["format"] = item.Attributes["format"];
				newVar.Attributes["datePicker"] = item.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = item.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = item.Attributes["descriptionThemeClass"];
				item.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}
			// The new grid takes the free-style level's old position among its siblings.
			parent.Children.MoveElement(levelGrid, currentPosition);
		}
	}
}
