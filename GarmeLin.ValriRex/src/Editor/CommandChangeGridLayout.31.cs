/*
 * Toggles a pattern instance element between a free-style level and a grid level, rebuilding it in
 * the same place. Exec picks the direction from the element's type. Each conversion detaches the
 * element from its parent and adds a replacement with the same name and description. It then
 * clones every descendant attribute element and rebuilds every descendant variable under the
 * replacement. Finally it moves the replacement back to the original index. The detached element
 * is still read after removal, so its subtree is the source for the whole copy.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
namespace GarmeLin.ValriRex.Editor {
	class CommandChangeGridLayout : PatternEditorCommand {
		public override string Text {
			get {
				return Messages.CmdChangeGridLayout;
			}
		}
		public override Image Image {
			get {
				return null;
			}
		}
		/// <summary>
		/// The command is reported as enabled whatever the selected element's type, so Exec must
		/// handle both directions.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status) {
			status.State = CommandState.Enabled;
		}
		public override void Exec(CommandData cmdData) {
			// The type check is a case-insensitive string match, so any element whose type
			// is not this one is treated as a grid and converted to free style.
			if (string.Equals(BaseElement.Type, "levelFreeStyle", StringComparison.OrdinalIgnoreCase)) {
				ConvertFreeStyleToGrid();
			} else {
				ConvertGridToFreeStyle();
			}
		}
		private void ConvertGridToFreeStyle() {
			PatternInstanceElement parent = BaseElement.Parent;
			// The index is captured before Remove, because the removed element no longer holds its
			// slot. MoveElement at the end uses it, so a level that was child 2 comes back as
			// child 2.
			int index = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// The container name comes from the level's name, so a grid named Orders gives
			// Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// The pattern .//attribute matches at any depth, so attributes nested inside
			// sub-groups of the grid are flattened into this one container.
			BaseElement.SelectElements(".//attribute").ForEach((att) => {
				var clone = att.CreateClone(attributes);
				attributes.Children.AddElement(clone);
			});
			// Variables are rebuilt rather than cloned. Only the properties listed below carry
			// over, while every child element of the variable is cloned beneath the new one.
			foreach (var variable in BaseElement.SelectElements(".//variable")) {
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach((ch) => {
					var clone = ch.CreateClone(newVar);
					newVar.Children.AddElement(clone);
				});
			}
			// This puts the new level back at the captured index, wherever AddNewElement placed
			// it.
			parent.Children.MoveElement(levelFreeStyle, index);
		}
		private void ConvertFreeStyleToGrid() {
			PatternInstanceElement parent = BaseElement.Parent;
			int index = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			// No container is created on this path. The first child of the freshly added grid is
			// taken as the holder for copied items, so the clones below depend on AddNewElement
			// giving the grid at least one default child.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach((att) => {
				var clone = att.CreateClone(columns);
				columns.Children.AddElement(clone);
			});
			// This uses the same variable copy as the grid-to-free-style direction, but the target
			// is the grid's first child.
			foreach (var variable in BaseElement.SelectElements(".//variable")) {
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach((ch) => {
					var clone = ch.CreateClone(newVar);
					newVar.Children.AddElement(clone);
				});
			}
			// The grid takes the free-style level's former position among its siblings.
			parent.Children.MoveElement(levelGrid, index);
		}
	}
}
