/*
 * Replaces a pattern element in place with the other of two layouts, grid or free-style. Exec
 * picks the direction from the element's Type. Each converter detaches the element and builds a
 * replacement under the same parent. It then copies the name, the description, nested attribute
 * elements and a fixed set of variable properties with their children, and moves the replacement
 * back to the old position. Query leaves the command enabled in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns;


using Jalnora.Common.Helpers;
using GarmeLin.ValriRex.Resources;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return  Messages.CmdChangeGridLayout ; }
		}

		public override System.Drawing.Image Image
		{
			get
			{
				// No icon is supplied for this command.
				return null;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}
		public override void Exec(CommandData cmdData)
		{
			// Any Type other than LevelFreeStyle is handled as a grid, so every run swaps the
			// element for the opposite layout.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}
		private void ConvertGridToFreeStyle()
		{
			// Parent and Index are read before removal, so the replacement can be returned to the
			// same slot.
			var parent = BaseElement.Parent;
			var index = BaseElement.Index;
			parent.Children.Remove(BaseElement);

			var levelFreeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			// BaseElement is still read after being detached; its values seed the replacement.
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			var attributes = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes");
			// For a grid named Orders this yields Converted_Orders_FromGrid.
			attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// In path syntax, .//attribute matches descendants at any depth, so nested attribute
			// elements all land flat in this one container.
			BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));
			// Variables are rebuilt rather than cloned: only the properties listed below carry
			// over, and their child elements are cloned under the new variable.
			foreach (PatternInstanceElement item in BaseElement.SelectElements(".//variable"))
			{
				var newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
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
			// Moving the new element to the saved index restores the original element's place
			// among its siblings.
			parent.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			var parent = BaseElement.Parent;
			var index = BaseElement.Index;
			parent.Children.Remove(BaseElement);

			var levelGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			// This relies on the new levelGrid being created with at least one child; everything
			// copied goes into that first child rather than a newly added container.
			var columns = levelGrid.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach(att =>
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});
			foreach (PatternInstanceElement item in BaseElement.SelectElements(".//variable"))
			{
				// The property list matches ConvertGridToFreeStyle, so both directions carry the
				// same variable data.
				var newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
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
			parent.Children.MoveElement(levelGrid, index);
		}

	}

}
