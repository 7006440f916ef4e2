/*
 * Toggles a pattern element between a free-style layout and a grid layout by replacing it with a
 * new sibling of the other kind. Exec picks the direction from the current element's type. Each
 * conversion removes the original and creates the replacement under the same parent, copying name
 * and description. It clones every attribute descendant, rebuilds each variable descendant from a
 * fixed set of attributes plus cloned children, then moves the replacement into the original's
 * position.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Selection;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework;
using Jalnora.Packages.Patterns.Objects;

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
		/// The command is offered in every context; cmdData is not inspected.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than exactly "LevelFreeStyle" is treated as a grid and converted to
			// free style.
			if (this.BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			// Parent and index are captured before removal, because the element is detached on the
			// next line and the index is needed to restore its position.
			PatternInstanceElement parent = this.BaseElement.Parent;
			int idx = this.BaseElement.Index;

			// The removed element is still read below for its attributes and descendants, so it
			// must keep them once detached.
			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement levelCol = parent.Children.AddNewElement("levelFreeStyle");
			levelCol.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelCol.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelCol.Children.AddNewElement("attributes");
			// With a source named "Orders", the attributes group becomes
			// "Converted_Orders_FromGrid".
			string prefix = "Converted_{0}_FromGrid";
			attributes.Attributes["name"] = string.Format(prefix, this.BaseElement.Attributes["name"]);
			// Attribute descendants at any depth are cloned directly under the single attributes
			// group, so intermediate containers of the source are not recreated.
			this.BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Variables are rebuilt rather than cloned; only the fourteen attributes listed below
			// carry over, and any other attribute on the source variable is dropped.
			foreach (PatternInstanceElement child in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement var = attributes.Children.AddNewElement("variable");
				var.Attributes["visible"] = child.Attributes["visible"];
				var.Attributes["description"] = child.Attributes["description"];
				var.Attributes["inviteMessage"] = child.Attributes["inviteMessage"];
				var.Attributes["alternateText"] = child.Attributes["alternateText"];
				var.Attributes["readOnly"] = child.Attributes["readOnly"];
				var.Attributes["noSkip"] = child.Attributes["noSkip"];
				var.Attributes["name"] = child.Attributes["name"];
				var.Attributes["basedOn"] = child.Attributes["basedOn"];
				var.Attributes["themeClass"] = child.Attributes["themeClass"];
				var.Attributes["descriptionThemeClass"] = child.Attributes["descriptionThemeClass"];
				var.Attributes["format"] = child.Attributes["format"];
				var.Attributes["tooltip"] = child.Attributes["tooltip"];
				var.Attributes["contextualHelpValue"] = child.Attributes["contextualHelpValue"];
				var.Attributes["datePicker"] = child.Attributes["datePicker"];
				// Child elements of each variable are cloned whole under the new variable.
				child.Children.ForEach(att => var.Children.AddElement(att.CreateClone(var)));
			}

			// The replacement is moved to the captured index so it takes the removed element's
			// slot among its siblings.
			parent.Children.MoveElement(levelCol, idx);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = this.BaseElement.Parent;
			int idx = this.BaseElement.Index;

			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

			// This assumes the newly created levelGrid already has a child, which serves as the
			// container for columns.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

			#region Attributes
			// Every attribute descendant, at any depth, becomes a direct child of the columns
			// container.
			this.BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));
			#endregion

			#region Variables
			// Each variable is rebuilt with the same fourteen attributes as the grid-to-free-style
			// path, and then its children are cloned.
			foreach (PatternInstanceElement var in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				newVar.Attributes["name"] = var.Attributes["name"];
				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];

				var.Children.ForEach(child => newVar.Children.AddElement(child.CreateClone(newVar)));
			}
			#endregion
			// Because the original was removed first, the index is valid within the remaining
			// siblings.
			parent.Children.MoveElement(levelGrid, idx);
		}
    }
}
