/*
 * Toggles a pattern instance element between a free-style level and a grid level by building the
 * other kind of element in its place. Exec picks the direction from the current element's type,
 * and each conversion follows the same order: note the position, detach the old element, append a
 * new one, copy content from the detached element, then move the new element back to the old
 * position. Attribute elements are cloned whole, while variables are rebuilt from a fixed set of
 * properties plus cloned children.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// The element being converted comes from the inherited BaseElement.
	/// </summary>
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;

		public override Image Image => null;

		/// <summary>
		/// Never disabled, whatever the element type.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than exactly "LevelFreeStyle" is treated as a grid, so it goes to the
			// grid-to-free-style path.
			if (this.BaseElement.Type == "LevelFreeStyle")
			{
				this.ConvertFreeStyleToGrid();
			}
			else
			{
				this.ConvertGridToFreeStyle();
			}
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
			// Saved before removal so that MoveElement can put the replacement at the same
			// position.
			int index = this.BaseElement.Index;
			// The removed element stays readable, and the code below copies its name, description
			// and descendants.
			parent.Children.Remove(this.BaseElement);

			// AddNewElement appends the new element at the end of the siblings until the final
			// move.
			PatternInstanceElement freeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			freeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			freeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = (PatternInstanceElement)freeStyle.Children.AddNewElement("attributes");
			// For a grid named "Orders" this gives "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			// ".//attribute" matches attribute elements at any depth, so nested ones end up as
			// direct children of the single attributes container.
			this.BaseElement.SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
			{
				attributes.Children.AddElement(att.CreateClone(attributes));
			});

			// Variables are recreated rather than cloned, so only the properties listed here carry
			// over, and any others keep whatever values AddNewElement gives them.
			foreach (PatternInstanceElement item in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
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
				// Each child of the variable is cloned whole under the new variable.
				item.Children.ForEach(delegate(PatternInstanceElement ch)
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// Without this move, the converted level would stay last among its siblings.
			parent.Children.MoveElement(freeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
			int index = this.BaseElement.Index;
			parent.Children.Remove(this.BaseElement);

			// Mirrors the grid-to-free-style path, with "levelGrid" as the new element.
			PatternInstanceElement grid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			grid.Attributes["name"] = this.BaseElement.Attributes["name"];
			grid.Attributes["description"] = this.BaseElement.Attributes["description"];

			// Assumes the new grid already has a first child to hold the content, because nothing
			// is created here. If none exists, this is null.
			PatternInstanceElement columns = grid.Children.FirstOrDefault();

			// Every descendant attribute and rebuilt variable goes into this one first child.
			this.BaseElement.SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});

			foreach (PatternInstanceElement current in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = current.Attributes["name"];
				newVar.Attributes["basedOn"] = current.Attributes["basedOn"];
				newVar.Attributes["description"] = current.Attributes["description"];
				newVar.Attributes["visible"] = current.Attributes["visible"];
				newVar.Attributes["noSkip"] = current.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = current.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = current.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = current.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = current.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = current.Attributes["alternateText"];
				newVar.Attributes["format"] = current.Attributes["format"];
				newVar.Attributes["datePicker"] = current.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = current.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = current.Attributes["descriptionThemeClass"];
				current.Children.ForEach(delegate(PatternInstanceElement ch)
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// Returns the grid to the index the free-style level occupied.
			parent.Children.MoveElement(grid, index);
		}
	}
}
