/*
 * Converts a pattern level between grid and free-style layout in place, as an editor command that
 * is always enabled. Exec picks the direction from the selected element's type. Each conversion
 * removes that element from its parent, adds a replacement of the other kind and copies its name
 * and description. It then copies every descendant attribute and variable into one container and
 * moves the replacement back to the old position. The selected element is still read after it is
 * detached, so it remains the source for all copying.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Interfaces;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdChangeGridLayout; }
		}

		public override Image Image
		{
			get { return null; }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// No precondition is checked: the command is enabled for any selection, and Exec alone
			// decides what happens.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than LevelFreeStyle is treated as a grid, so the direction depends on
			// this one comparison.
			if(BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		void ConvertGridToFreeStyle()
		{
			PatternInstanceElement grid = (BaseElement as PatternInstanceElement).Parent;
			// The index is read before removal so the replacement can go back to the same slot:
			// children [A, B, C] with B at 1 become [A, C], then [A, C, N] after the add, then [A,
			// N, C] after the final move.
			int oldIndex = (BaseElement as PatternInstanceElement).Index;
			grid.Children.Remove(BaseElement as PatternInstanceElement);
			// The new level is appended at the end of the parent's children and is placed
			// correctly only by the MoveElement call at the end.
			PatternInstanceElement levelFreeStyle = grid.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// The single group gets a generated name, for example Converted_Orders_FromGrid for a
			// level named Orders.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// Clones are created with the new container as their parent. All attributes are added
			// before any variable, so the original interleaving of attributes and variables is not
			// kept.
			Action<PatternInstanceElement> addAtt = att => attributes.Children.AddElement(att.CreateClone(attributes));
			(BaseElement as PatternInstanceElement).SelectElements(".//attribute").ForEach(att => addAtt(att));

			// Variables are rebuilt rather than cloned: only these fourteen properties carry over,
			// while each variable's children are cloned as they are.
			foreach (PatternInstanceElement ch in (BaseElement as PatternInstanceElement).SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["basedOn"] = ch.Attributes["basedOn"];
				newVar.Attributes["name"] = ch.Attributes["name"];
				newVar.Attributes["themeClass"] = ch.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = ch.Attributes["descriptionThemeClass"];
				newVar.Attributes["visible"] = ch.Attributes["visible"];
				newVar.Attributes["noSkip"] = ch.Attributes["noSkip"];
				newVar.Attributes["format"] = ch.Attributes["format"];
				newVar.Attributes["description"] = ch.Attributes["description"];
				newVar.Attributes["tooltip"] = ch.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = ch.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = ch.Attributes["alternateText"];
				newVar.Attributes["inviteMessage"] = ch.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = ch.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = ch.Attributes["datePicker"];
				(ch.Children).ForEach(att => newVar.Children.AddElement(att.CreateClone(newVar)));
			}

			grid.Children.MoveElement(levelFreeStyle, oldIndex);
		}

		void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement grid = (BaseElement as PatternInstanceElement).Parent;
			int oldIndex = (BaseElement as PatternInstanceElement).Index;
			grid.Children.Remove(BaseElement as PatternInstanceElement);
			PatternInstanceElement levelGrid = grid.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// No column container is created here; the code uses whatever first child the newly
			// added levelGrid already has.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
			Action<PatternInstanceElement> addAtt = att => columns.Children.AddElement(att.CreateClone(columns));
			(BaseElement as PatternInstanceElement).SelectElements(".//attribute").ForEach(att => addAtt(att));
			
			foreach (PatternInstanceElement ch in (BaseElement as PatternInstanceElement).SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["basedOn"] = ch.Attributes["basedOn"];
				newVar.Attributes["name"] = ch.Attributes["name"];
				newVar.Attributes["themeClass"] = ch.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = ch.Attributes["descriptionThemeClass"];
				newVar.Attributes["visible"] = ch.Attributes["visible"];
				newVar.Attributes["noSkip"] = ch.Attributes["noSkip"];
				newVar.Attributes["format"] = ch.Attributes["format"];
				newVar.Attributes["description"] = ch.Attributes["description"];
				newVar.Attributes["tooltip"] = ch.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = ch.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = ch.Attributes["alternateText"];
				newVar.Attributes["inviteMessage"] = ch.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = ch.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = ch.Attributes["datePicker"];
				(ch.Children).ForEach(att => newVar.Children.AddElement(att.CreateClone(newVar)));
			}
			// oldIndex is valid here for the same reason as in the other direction: the original
			// was removed before the new level was appended.
			grid.Children.MoveElement(levelGrid, oldIndex);
		}
	}
}
