/*
 * Toggles a pattern level between a grid layout and a free-style layout. Exec picks the direction
 * from the selected element's type. Each conversion first records the element's position under its
 * parent and removes it. It then adds a replacement carrying over name and description, and clones
 * every nested attribute element into one container. Each nested variable is rebuilt from a fixed
 * set of attributes plus cloned children, and the replacement is moved back to the recorded
 * position.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{

		public override string Text
		{
			
			// The caption comes from the resource messages rather than a literal.
			get { return Messages.CmdChangeGridLayout; }
		}

		

		public override System.Drawing.Image Image
		{
			get
			{
				// Returning null gives the command no image.
				return null;
			}
		}
		

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled on every query, whatever cmdData or the current selection
			// holds.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only an exact "LevelFreeStyle" type converts to grid; any other type, a grid
			// included, is converted to free style.
			if (BaseElement.Type == "LevelFreeStyle")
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
			//Delete Grid from Level
			PatternInstanceElement parent = ((PatternInstanceElement)BaseElement).Parent;
			// The index is captured before removal so the replacement can be put back in the same
			// slot; without it the new element stays wherever AddNewElement placed it.
			int index = ((PatternInstanceElement)BaseElement).Index;
			// BaseElement is removed before its replacement is added, yet it is still read below
			// for its name, description and descendants.
			parent.Children.Remove((PatternInstanceElement)BaseElement);

			//Create level free style
			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			
			//Create attributes element
			PatternInstanceElement att = levelFreeStyle.Children.AddNewElement("attributes");
			// The container name is derived from the level name, e.g. a grid named "Customers"
			// yields "Converted_Customers_FromGrid".
			att.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			//Move attributes pattern instance from grid to free style
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(x => att.Children.AddElement(x.CreateClone(att)));

			//Controls
			foreach (PatternInstanceElement control in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned: only the attributes listed below are
				// copied, and any other attribute on the source variable is not carried over,
				// while all its children are cloned.
				PatternInstanceElement newVar = att.Children.AddNewElement("variable");
				newVar.Attributes["name"] = control.Attributes["name"];
				newVar.Attributes["themeClass"] = control.Attributes["themeClass"];
				newVar.Attributes["basedOn"] = control.Attributes["basedOn"];
				newVar.Attributes["format"] = control.Attributes["format"];
				newVar.Attributes["description"] = control.Attributes["description"];
				newVar.Attributes["descriptionThemeClass"] = control.Attributes["descriptionThemeClass"];
				newVar.Attributes["contextualHelpValue"] = control.Attributes["contextualHelpValue"];
				newVar.Attributes["datePicker"] = control.Attributes["datePicker"];
				newVar.Attributes["visible"] = control.Attributes["visible"];
				newVar.Attributes["alternateText"] = control.Attributes["alternateText"];
				newVar.Attributes["readOnly"] = control.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = control.Attributes["noSkip"];
				newVar.Attributes["inviteMessage"] = control.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = control.Attributes["tooltip"];
				// Child clones are created with newVar as their parent so they attach to the
				// rebuilt variable.
				control.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			//Place FreeStyle where the Grid was
			parent.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			//Delete Free Style from Level
			PatternInstanceElement parent = ((PatternInstanceElement)BaseElement).Parent;
			int index = ((PatternInstanceElement)BaseElement).Index;
			parent.Children.Remove((PatternInstanceElement)BaseElement);

			//Create Grid
			var levelGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			
			//Get columns element
			var columns = levelGrid.Children.FirstOrDefault();
			//Move attributes pattern instance from free style to grid
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));
			//Controls
			foreach (PatternInstanceElement control in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				// Same field-by-field copy as the free-style conversion, but the target is the
				// grid's columns element.
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = control.Attributes["name"];
				newVar.Attributes["themeClass"] = control.Attributes["themeClass"];
				newVar.Attributes["basedOn"] = control.Attributes["basedOn"];
				newVar.Attributes["format"] = control.Attributes["format"];
				newVar.Attributes["description"] = control.Attributes["description"];
				newVar.Attributes["descriptionThemeClass"] = control.Attributes["descriptionThemeClass"];
				newVar.Attributes["contextualHelpValue"] = control.Attributes["contextualHelpValue"];
				newVar.Attributes["datePicker"] = control.Attributes["datePicker"];
				newVar.Attributes["visible"] = control.Attributes["visible"];
				newVar.Attributes["alternateText"] = control.Attributes["alternateText"];
				newVar.Attributes["readOnly"] = control.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = control.Attributes["noSkip"];
				newVar.Attributes["inviteMessage"] = control.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = control.Attributes["tooltip"];
				control.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}


			//Place Grid where the Free Style was
			parent.Children.MoveElement(levelGrid, index);
		}
	}
}
