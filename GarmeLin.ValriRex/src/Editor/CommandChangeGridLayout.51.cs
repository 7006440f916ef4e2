/*
 * Swaps a pattern instance element between a free-style level and a grid level as an editor
 * command. Exec reads the selected element's Type and picks one of two private converters. Each
 * converter detaches the current element from its parent and appends a new level with the same
 * name and description. It then gathers every descendant attribute and variable of the old element
 * into the new one's first collection and puts the new level back at the old index.
 */
using Artech.Architecture.UI.Framework.CommandRenderers.Toolbar;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdChangeGridLayout; }
		}
		public override Image Image
		{
			get { return null; }
		}
		/// <summary>
		/// The command is offered as enabled for every element, whatever its type.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{

			// Only an exact match on "LevelFreeStyle" takes the free-style-to-grid path. Any other
			// type is treated as a grid.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			var container = BaseElement.Parent;
			// The index is saved before removal so the replacement can take the same slot among
			// its siblings.
			int idx = BaseElement.Index;

			container.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = container.Children.AddNewElement("levelFreeStyle");
			// The old element is detached but still held through BaseElement, so its attributes
			// and descendants are read from it after removal.
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// For a level named Orders, the collection becomes Converted_Orders_FromGrid.
			attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// ".//attribute" matches attribute elements at any depth, so nested ones are flattened
			// into this single collection and cloned whole.
			BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Move variables to free style structure
			foreach (var children in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned: only the fourteen attributes listed
				// below are copied, while their child elements are cloned as they are.
				var newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = children.Attributes["name"];
				newVar.Attributes["basedOn"] = children.Attributes["basedOn"];
				newVar.Attributes["description"] = children.Attributes["description"];
				newVar.Attributes["visible"] = children.Attributes["visible"];
				newVar.Attributes["noSkip"] = children.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = children.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = children.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = children.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = children.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = children.Attributes["alternateText"];
				newVar.Attributes["format"] = children.Attributes["format"];
				newVar.Attributes["datePicker"] = children.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = children.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = children.Attributes["descriptionThemeClass"];
				children.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			// Restores the replacement to the saved index, so the parent keeps its original
			// sibling order.
			container.Children.MoveElement(levelFreeStyle, idx);
		}


		private void ConvertFreeStyleToGrid()
		{
			var container = BaseElement.Parent;
			int idx = BaseElement.Index;

			container.Children.Remove(BaseElement);

			PatternInstanceElement levelGrid = container.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// There is no explicit step that creates the columns collection; it uses whatever
			// first child the new levelGrid already has.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach(a => columns.Children.AddElement(a.CreateClone(columns)));

			// Move variables to grid structure
			foreach (var children in BaseElement.SelectElements(".//variable"))
			{
				// This uses the same field-by-field copy as the grid-to-free-style path, so the
				// two lists must be kept in step.
				var newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = children.Attributes["name"];
				newVar.Attributes["basedOn"] = children.Attributes["basedOn"];
				newVar.Attributes["description"] = children.Attributes["description"];
				newVar.Attributes["visible"] = children.Attributes["visible"];
				newVar.Attributes["noSkip"] = children.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = children.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = children.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = children.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = children.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = children.Attributes["alternateText"];
				newVar.Attributes["format"] = children.Attributes["format"];
				newVar.Attributes["datePicker"] = children.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = children.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = children.Attributes["descriptionThemeClass"];
				children.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			container.Children.MoveElement(levelGrid, idx);
		}
	}
}
