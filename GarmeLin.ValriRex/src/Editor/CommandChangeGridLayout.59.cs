/*
 * Swaps a pattern level between a grid layout and a free-style layout. Exec picks the direction
 * from the selected element's type. Each converter removes BaseElement from its parent and builds
 * a replacement level of the other kind with the same name and description. It clones every nested
 * attribute element, rebuilds every nested variable, and moves the replacement into the original's
 * slot. BaseElement is still read after its removal, so it remains the data source throughout.
 */
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout; }
		}

		public override System.Drawing.Image Image
		{
			get { return null; }
		}

		/// <summary>
		/// The command reports itself enabled for any selection, so no element-type check happens
		/// here.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		// Converts levelGrid / levelFreeStyle
		public override void Exec(CommandData cmdData)
		{
			// Only an exact type of "LevelFreeStyle" takes the free-style branch, and every other
			// element type goes to ConvertGridToFreeStyle.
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
			PatternInstanceElement parent = ((PatternInstanceElement)BaseElement.Parent);
			// The index is captured before removal so that MoveElement can put the new level back
			// into the same sibling position.
			int index = BaseElement.Index;
			parent.Children.Remove(BaseElement);

			var fs = parent.Children.AddNewElement("levelFreeStyle");
			fs.Attributes["name"] = BaseElement.Attributes["name"];
			fs.Attributes["description"] = BaseElement.Attributes["description"];

			var attributes = fs.Children.AddNewElement("attributes");
			// For a grid named Orders, this gives an attributes group named
			// Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// The .//attribute query reaches attributes at any depth, so nested ones are flattened
			// into this single group.
			BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			foreach (var ch in BaseElement.SelectElements(".//variable"))
			{
				// Only the fourteen listed attributes carry over to the new variable, and any
				// other attribute on the source variable is dropped. Its child elements are cloned
				// whole below.
				var newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = ch.Attributes["name"];
				newVar.Attributes["description"] = ch.Attributes["description"];
				newVar.Attributes["themeClass"] = ch.Attributes["themeClass"];
				newVar.Attributes["format"] = ch.Attributes["format"];
				newVar.Attributes["readOnly"] = ch.Attributes["readOnly"];
				newVar.Attributes["basedOn"] = ch.Attributes["basedOn"];
				newVar.Attributes["contextualHelpValue"] = ch.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"] = ch.Attributes["tooltip"];
				newVar.Attributes["alternateText"] = ch.Attributes["alternateText"];
				newVar.Attributes["visible"] = ch.Attributes["visible"];
				newVar.Attributes["noSkip"] = ch.Attributes["noSkip"];
				newVar.Attributes["datePicker"] = ch.Attributes["datePicker"];
				newVar.Attributes["inviteMessage"] = ch.Attributes["inviteMessage"];
				newVar.Attributes["descriptionThemeClass"] = ch.Attributes["descriptionThemeClass"];
				ch.Children.ForEach(c => newVar.Children.AddElement(c.CreateClone(newVar)));
			}

			parent.Children.MoveElement(fs, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = ((PatternInstanceElement)BaseElement.Parent);
			int index = BaseElement.Index;
			parent.Children.Remove(BaseElement);

			var gridVar = parent.Children.AddNewElement("levelGrid");
			gridVar.Attributes["name"] = BaseElement.Attributes["name"];
			gridVar.Attributes["description"] = BaseElement.Attributes["description"];

			// The copied content goes into the first child of the new levelGrid. Nothing here
			// creates that child, so this relies on AddNewElement having supplied one.
			var columns = gridVar.Children.FirstOrDefault();

			// Attributes and variables from any depth of the free-style level all land under that
			// single child.
			BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

			foreach (var ch in BaseElement.SelectElements(".//variable"))
			{
				var newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = ch.Attributes["name"];
				newVar.Attributes["description"] = ch.Attributes["description"];
				newVar.Attributes["themeClass"] = ch.Attributes["themeClass"];
				newVar.Attributes["format"] = ch.Attributes["format"];
				newVar.Attributes["readOnly"] = ch.Attributes["readOnly"];
				newVar.Attributes["basedOn"] = ch.Attributes["basedOn"];
				newVar.Attributes["contextualHelpValue"] = ch.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"] = ch.Attributes["tooltip"];
				newVar.Attributes["alternateText"] = ch.Attributes["alternateText"];
				newVar.Attributes["visible"] = ch.Attributes["visible"];
				newVar.Attributes["noSkip"] = ch.Attributes["noSkip"];
				newVar.Attributes["datePicker"] = ch.Attributes["datePicker"];
				newVar.Attributes["inviteMessage"] = ch.Attributes["inviteMessage"];
				newVar.Attributes["descriptionThemeClass"] = ch.Attributes["descriptionThemeClass"];
				ch.Children.ForEach(c => newVar.Children.AddElement(c.CreateClone(newVar)));
			}

			parent.Children.MoveElement(gridVar, index);
		}
	}
}
