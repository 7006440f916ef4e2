/*
 * Switches a pattern-instance element between a free-style level and a grid level by swapping it,
 * within its parent, for a newly built element of the other kind at the same position. Exec picks
 * the direction from the element's Type. Both conversions detach the original, create the
 * replacement, copy name and description, clone the nested attribute elements, rebuild each nested
 * variable from a fixed set of properties plus cloned children, and finally move the replacement
 * to the saved index. Query leaves the command enabled for any element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using GarmeLin.ValriRex.Resources;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdChangeGridLayout; }
        }

        /// <summary>
        /// No icon is supplied for this command.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get { return null; }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The comparison is exact and case-sensitive, so every Type other than
            // "LevelFreeStyle" takes the grid-to-free-style path.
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
            PatternInstanceElement parent = BaseElement.Parent;
            // The index is read before removal because the element no longer sits in the parent
            // afterwards; it is used at the end to restore the position.
            int index = BaseElement.Index;
            // Later steps keep reading name, description and descendants from this detached
            // element, so it must not be discarded before the copy finishes.
            parent.Children.Remove(this.BaseElement);
            PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
            levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
            levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
            PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
            // For example, a grid named "Orders" yields a container named
            // "Converted_Orders_FromGrid".
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);
            // Every matched attribute element is cloned directly under the single new container,
            // so any grouping it had below the original is flattened into one list.
            BaseElement.SelectElements(".//attribute").ForEach(att =>
                {
                    attributes.Children.AddElement(att.CreateClone(attributes));
                });
            foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))
            {
                // Variables are rebuilt instead of cloned: only the properties listed below carry
                // over, and anything else is left as the new element has it.
                PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                newVar.Attributes["name"] = var.Attributes["name"];
                newVar.Attributes["basedOn"]       = var.Attributes["basedOn"];
                newVar.Attributes["description"]   = var.Attributes["description"];
                newVar.Attributes["visible"] = var.Attributes["visible"];
                newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
                newVar.Attributes["format"]    = var.Attributes["format"];
                newVar.Attributes["datePicker"]    = var.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
                // Each child is cloned with the new variable as its parent, keeping the copied
                // subtree attached to the new tree.
                var.Children.ForEach(ch =>
                    {
                        newVar.Children.AddElement(ch.CreateClone(newVar));
                    });
            }
            // Without this move the replacement would stay where AddNewElement put it, not in the
            // original slot.
            parent.Children.MoveElement(levelFreeStyle, index);
        }

        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement parent = BaseElement.Parent;
            int index = BaseElement.Index;
            parent.Children.Remove(this.BaseElement);
            PatternInstanceElement levelGrid = parent.Children.AddNewElement("levelGrid");
            levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
            levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
            // No container is created in this direction; the first child that the new levelGrid
            // already holds receives the columns, so the code expects AddNewElement to give it at
            // least one child.
            PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();
            BaseElement.SelectElements(".//attribute").ForEach(att =>
                {
                    columns.Children.AddElement(att.CreateClone(columns));
                });

            foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = var.Attributes["name"];
                newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
                newVar.Attributes["description"] = var.Attributes["description"];
                newVar.Attributes["visible"] = var.Attributes["visible"];
                newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
                newVar.Attributes["format"] = var.Attributes["format"];
                newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
                var.Children.ForEach(ch =>
                {
                    newVar.Children.AddElement(ch.CreateClone(newVar));
                });
            }
            // Restores the replaced element's position among its siblings.
            parent.Children.MoveElement(levelGrid, index);
        }
    }
}
