/*
 * Swaps a pattern section between a grid layout and a free-form layout. Exec picks the direction
 * from the selected element's type. Either conversion detaches that element and builds a
 * replacement of the other kind under the same parent. It copies the name, the description, every
 * nested attribute element and every nested variable into one container, then puts the replacement
 * at the old position. The removed element is still read for its contents after it is detached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;
		public override Image Image => null;

		/// <summary>
		/// The command is enabled whatever element is selected; Exec alone decides what to do.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any section type other than this string, in any letter case, is treated as a grid and converted to
			// free-form.
			if (string.Equals(BaseElement.Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			var grid = this.BaseElement;
			var parent = grid.Parent;
			// Captured before removal so the replacement can be moved back into the same slot.
			int index = grid.Index;

			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement freeStyle = parent.Children.AddNewElement("levelFreeStyle");
			freeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			freeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = freeStyle.Children.AddNewElement("attributes");
			// For a grid named Orders this gives Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			// The descendant query gathers attributes at any depth, so nesting is flattened. All
			// attributes are added before any variable, which can change their order relative to
			// each other.
			this.BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Variables are rebuilt rather than cloned. Only the fourteen attributes listed below
			// are copied, and any other attribute on the source variable is dropped; its child
			// elements are cloned whole.
			foreach(var V in this.BaseElement.SelectElements(".//variable"))
			{
				var newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = V.Attributes["name"];
				newVar.Attributes["basedOn"] = V.Attributes["basedOn"];
				newVar.Attributes["description"] = V.Attributes["description"];
				newVar.Attributes["visible"] = V.Attributes["visible"];
				newVar.Attributes["noSkip"] = V.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = V.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = V.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = V.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = V.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = V.Attributes["alternateText"];
				newVar.Attributes["format"] = V.Attributes["format"];
				newVar.Attributes["datePicker"] = V.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = V.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = V.Attributes["descriptionThemeClass"];

				V.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			// Places the replacement at the index the removed element held.
			parent.Children.MoveElement(freeStyle, index);
		}
		
		private void ConvertFreeStyleToGrid()
		{
			var freeStyle = this.BaseElement;
			var parent = freeStyle.Parent;
			int index = freeStyle.Index;

			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement grid = parent.Children.AddNewElement("levelGrid");
			grid.Attributes["name"] = freeStyle.Attributes["name"];
			grid.Attributes["description"] = freeStyle.Attributes["description"];

			// Unlike the reverse direction, no container is created here. Items go into the first
			// child the new grid element already has, and the code assumes one exists.
			PatternInstanceElement columns = grid.Children.FirstOrDefault();

			this.BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));
			
			// Uses the same fixed attribute list as the grid-to-free-form case, so the two lists
			// must be kept in step when adding a property.
			foreach(var V in this.BaseElement.SelectElements(".//variable"))
			{
				var newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = V.Attributes["name"];
				newVar.Attributes["basedOn"] = V.Attributes["basedOn"];
				newVar.Attributes["description"] = V.Attributes["description"];
				newVar.Attributes["visible"] = V.Attributes["visible"];
				newVar.Attributes["noSkip"] = V.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = V.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = V.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = V.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = V.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = V.Attributes["alternateText"];
				newVar.Attributes["format"] = V.Attributes["format"];
				newVar.Attributes["datePicker"] = V.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = V.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = V.Attributes["descriptionThemeClass"];

				V.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}
			
			parent.Children.MoveElement(grid, index);
		}
	}
}
