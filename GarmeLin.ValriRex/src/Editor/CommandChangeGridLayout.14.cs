/*
 * Converts a transaction level element in a pattern instance between its free-style and grid
 * forms, in place. Exec picks the direction from the selected element's type. Each conversion
 * removes the selected element from its parent and builds a replacement level with the same name
 * and description. It clones every descendant attribute into the replacement, rebuilds each
 * descendant variable, and moves the replacement to the index the old element held. The removed
 * BaseElement is still read as the data source after removal, so its index must be captured before
 * Remove.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections.Generic;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
#pragma warning disable 1591
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;
		public override Image Image => null;
		/// <summary>
		/// The command is enabled regardless of the selection or the command data.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
#pragma warning restore 1591
			// Any type other than exactly LevelFreeStyle, including a grid level, is converted to
			// free style; the comparison is case-sensitive.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{

			// The parent and the position are taken before removal, because afterwards BaseElement
			// no longer sits in the list, yet its attributes and descendants are still read below.
			PatternInstanceElement transactionElement = BaseElement.Parent;
			int index = BaseElement.Index;
			transactionElement.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = transactionElement.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// For a grid named Orders, the group becomes Converted_Orders_FromGrid.
			attributes.Attributes["name"] = $"Converted_{BaseElement.Attributes["name"]}_FromGrid";
			// The .//attribute path matches attribute elements at any depth, so nested ones are
			// flattened into this one group, each as a clone owned by it.
			BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));
			#region variable
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt, not cloned: only the fourteen properties listed here
				// carry over and any other property of the source variable is dropped, while its
				// child elements are cloned as they are.
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				variable.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}



			#endregion //variable
			// The new level was added after the old one was removed, so this returns it to the
			// captured index and keeps the siblings' order.
			transactionElement.Children.MoveElement(levelFreeStyle, index);
		}
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement transactionElement = BaseElement.Parent;
			int index = BaseElement.Index;
			transactionElement.Children.Remove(BaseElement);
			PatternInstanceElement levelGrid = transactionElement.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			// No container is created here: the first child the new levelGrid already has receives
			// the columns, and it is used unchecked, so a new level with no children would fail on
			// the next line.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));
			#region variable
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Same per-variable rebuild as in the grid-to-free-style direction, but the
				// variables go straight into the columns container beside the cloned attributes.
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				variable.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			#endregion //variable
			// Puts the grid back where the free-style level was.
			transactionElement.Children.MoveElement(levelGrid, index);
		}
	}
#pragma warning restore 1591
}
