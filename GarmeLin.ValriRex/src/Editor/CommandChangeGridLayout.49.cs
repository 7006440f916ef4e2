/*
 * Swaps a pattern element between a grid form and a free-style form, keeping its place in the
 * parent. Exec picks the direction from the element's Type. Each conversion detaches the current
 * element and appends a replacement to the same parent. It fills the replacement from the detached
 * element's nested attribute and variable elements, then moves it back to the old position. Both
 * directions rebuild each variable from the same fourteen named attributes plus cloned child
 * elements, so a variable attribute outside that list is not carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand 
	{
		public override string Text
		{
			get { return Resources.Messages.CmdChangeGridLayout; }
		}
        
		public override System.Drawing.Image Image
		{
			get
			{
				return null;
			} 
		} 

		/// <summary>
		/// Sets the state to enabled whatever the command data, so Exec is offered for grid and
		/// free-style elements alike.
		/// </summary>
		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status) 
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData) 
		{
            // Type must equal this exact string to take the free-style-to-grid path. Any other
            // value converts as if the element were a grid.
            if (this.BaseElement.Type != "LevelFreeStyle")
                ConvertGridToFreeStyle();
            else
                ConvertFreeStyleToGrid();

        }

        private void ConvertGridToFreeStyle()
        {
            PatternInstanceElement levelGrid = (PatternInstanceElement)BaseElement.Parent;
            // The index is read before Remove so that the replacement can later be moved into the
            // slot the old element held.
            Int32 index = BaseElement.Index;
            levelGrid.Children.Remove(this.BaseElement);
            // The new element is appended at the end of the parent's children. The detached
            // BaseElement is still read below for its name, description and descendants.
            PatternInstanceElement columns = (PatternInstanceElement)levelGrid.Children.AddNewElement("levelFreeStyle");
            columns.Attributes["name"] = this.BaseElement.Attributes["name"];
            columns.Attributes["description"] = this.BaseElement.Attributes["description"];
            PatternInstanceElement attributes = (PatternInstanceElement)columns.Children.AddNewElement("attributes");
            // The group name is derived from the old element's name; for example "Orders" becomes
            // "Converted_Orders_FromGrid".
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);
            // Attribute elements at any depth under the old element are cloned with the new group
            // as parent, so they come before the variables added next.
            this.BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));
            foreach (PatternInstanceElement var in this.BaseElement.SelectElements(".//variable"))
            {
                // Each variable is rebuilt as a fresh element rather than cloned, copying only the
                // attributes listed below.
                PatternInstanceElement column = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                column.Attributes["name"] = var.Attributes["name"];
                column.Attributes["basedOn"] = var.Attributes["basedOn"];
                column.Attributes["description"] = var.Attributes["description"];
                column.Attributes["visible"] = var.Attributes["visible"];
                column.Attributes["noSkip"] = var.Attributes["noSkip"];
                column.Attributes["readOnly"] = var.Attributes["readOnly"];
                column.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
                column.Attributes["tooltip"] = var.Attributes["tooltip"];
                column.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
                column.Attributes["alternateText"] = var.Attributes["alternateText"];
                column.Attributes["format"] = var.Attributes["format"];
                column.Attributes["datePicker"] = var.Attributes["datePicker"];
                column.Attributes["themeClass"] = var.Attributes["themeClass"];
                column.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
                // The variable's child elements are cloned with the new variable as parent, so
                // nested content is kept while the original tree is left as it was.
                var.Children.ForEach(delegate (PatternInstanceElement ch)
                {
                    column.Children.AddElement(ch.CreateClone(column));
                });
            }
            // Children [A, B, C] with B converted become [A, C] after Remove and [A, C, N] after
            // the append; moving N to index 1 gives [A, N, C].
            levelGrid.Children.MoveElement(columns, index);
        }

        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement levelFreeStyle = (PatternInstanceElement)BaseElement.Parent;
            Int32 index = BaseElement.Index;
            levelFreeStyle.Children.Remove(this.BaseElement);
            PatternInstanceElement grid = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("levelGrid");
            grid.Attributes["name"] = this.BaseElement.Attributes["name"];
            grid.Attributes["description"] = this.BaseElement.Attributes["description"];
            // The new grid element must already have a first child at this point. The copies below
            // go into that child and would fail on null.
            PatternInstanceElement columns = grid.Children.FirstOrDefault();
            // Attribute clones go directly into the first child of the grid, with no separate
            // named group as in the other direction.
            this.BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));
            foreach (PatternInstanceElement var in this.BaseElement.SelectElements(".//variable"))
            {
                PatternInstanceElement column = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                column.Attributes["name"] = var.Attributes["name"];
                column.Attributes["basedOn"] = var.Attributes["basedOn"];
                column.Attributes["description"] = var.Attributes["description"];
                column.Attributes["visible"] = var.Attributes["visible"];
                column.Attributes["noSkip"] = var.Attributes["noSkip"];
                column.Attributes["readOnly"] = var.Attributes["readOnly"];
                column.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
                column.Attributes["tooltip"] = var.Attributes["tooltip"];
                column.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
                column.Attributes["alternateText"] = var.Attributes["alternateText"];
                column.Attributes["format"] = var.Attributes["format"];
                column.Attributes["datePicker"] = var.Attributes["datePicker"];
                column.Attributes["themeClass"] = var.Attributes["themeClass"];
                column.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
                var.Children.ForEach(delegate (PatternInstanceElement ch)
                {
                    column.Children.AddElement(ch.CreateClone(column));
                });
            }
            // The replacement is moved back to the captured index, the same way as in
            // ConvertGridToFreeStyle.
            levelFreeStyle.Children.MoveElement(grid, index);
        }
	}
}
