/*
 * Toggles a pattern instance element between a grid layout and a free-style layout, and the menu
 * command for this is always enabled. Exec picks the direction from BaseElement.Type. Either
 * conversion detaches the element from its parent and adds an element of the other layout with the
 * same name and description. It then clones every descendant attribute into one container,
 * rebuilds every descendant variable from a fixed set of properties plus cloned children, and
 * moves the new element back to the old element's position.
 */
using System.Linq;
using System.Drawing;
using System.Globalization;
using Artech.Common;
using Artech.Common.Properties;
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
			get { return Messages.CmdChangeGridLayout; }
		}

		/// <summary>
		/// Returns null, so the command has no icon.
		/// </summary>
		public override Image Image
		{
			get { return null; }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than "LevelFreeStyle" is treated as a grid and converted to free
			// style; only that exact string goes the other way.
			if (BaseElement.Type != "LevelFreeStyle")
			{
				ConvertGridToFreeStyle();
			}
			else 
			{
				ConvertFreeStyleToGrid();
			}
		}

		#region Private methods

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			// The index is read before Remove so the replacement can later be moved into the slot
			// the old element held; BaseElement is still read after removal as the copy source.
			int parentIndex = BaseElement.Index;
			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement freeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			freeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			freeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = (PatternInstanceElement)freeStyle.Children.AddNewElement("attributes");
			// The single container is named after the grid, e.g. a grid named "Orders" gives
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format(CultureInfo.InvariantCulture, "Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);
			// The ".//attribute" path matches attributes at any depth, so nested structure is
			// flattened into this one container.
			this.BaseElement.SelectElements(@".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(@".//variable"))
			{
				// Only the properties set below are carried over to the new variable; any other
				// property of the source variable is not copied.
				PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];

				// Children are cloned with newVar as their new parent rather than moved, so the
				// detached source keeps its own.
				variable.Children.ForEach(child => newVar.Children.AddElement(child.CreateClone(newVar)));
			}

			// The new element was added to the parent earlier; this places it where the converted
			// element sat.
			parent.Children.MoveElement(freeStyle, parentIndex);
		}
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			int parentIndex = BaseElement.Index;
			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement grid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			grid.Attributes["name"] = this.BaseElement.Attributes["name"];
			grid.Attributes["description"] = this.BaseElement.Attributes["description"];
			// All attributes and variables go into the first child the new grid element comes
			// with, rather than a container created here.
			PatternInstanceElement columns = grid.Children.FirstOrDefault();

			// As in the other direction, attributes from any depth end up as direct children of
			// this one container.
			this.BaseElement.SelectElements(@".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

			foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(@".//variable"))
			{
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];

				variable.Children.ForEach(child => newVar.Children.AddElement(child.CreateClone(newVar)));
			}

			parent.Children.MoveElement(grid, parentIndex);
		}

		#endregion
	}
}
