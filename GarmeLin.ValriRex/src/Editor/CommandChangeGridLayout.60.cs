/*
 * Swaps a detail level between grid and free-style layouts in the pattern instance tree, in place.
 * Exec picks the direction from the base element's type. Both conversions follow the same order:
 * note the old level's position, detach it, append a new level of the other kind, copy its name
 * and description, clone every descendant attribute element, rebuild every descendant variable
 * with a fixed set of properties and cloned children, then move the new level back to the saved
 * position. Query reports the command as enabled in every case.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    /// <summary>
    /// Command that allows to change the Details Grid layout among Grid and FreestyleGrid.
    /// </summary>
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdChangeGridLayout;
            }
        }

        /// <summary>
        /// No icon is supplied for this command.
        /// </summary>
        public override Image Image => null;

        /// <summary>
        /// Reports the command as enabled without looking at cmdData or the base element.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // Only the exact type string "LevelFreeStyle" leads to the grid conversion; any other
            // type is turned into free style.
            if (this.BaseElement.Type != "LevelFreeStyle")
            {
                ConvertGridToFreeStyle();
            }
            else
            {
                ConvertFreeStyleToGrid();
            }
        }

        private void ConvertFreeStyleToGrid()
        {
            // Levels
            PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
            // The index must be read before the removal below, because the new level is appended
            // at the end and is later moved back into this slot.
            int index = this.BaseElement.Index;
            parent.Children.Remove(this.BaseElement);

            PatternInstanceElement newLevelGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
            // The detached element can still be read, so its name and description carry over to
            // the replacement.
            newLevelGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
            newLevelGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

            // Attributes
            PatternInstanceElement columns = newLevelGrid.Children.FirstOrDefault();
            // Clones go under the first child of the new grid level, which serves as its column
            // container. The pattern ".//attribute" matches attribute elements at any depth, so
            // nested ones end up in this single flat list.
            this.BaseElement.SelectElements(".//attribute").ForEach(att =>
                columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns))
            );

            // Variables
            foreach (PatternInstanceElement element in this.BaseElement.SelectElements(".//variable"))
            {
                // Variables are rebuilt rather than cloned. Only the properties listed below are
                // copied, and any other property of the source variable keeps the new element's
                // default.
                PatternInstanceElement newGridColumn = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                newGridColumn.Attributes["basedOn"] = element.Attributes["basedOn"];

                newGridColumn.Attributes["tooltip"] = element.Attributes["tooltip"];
                newGridColumn.Attributes["format"] = element.Attributes["format"];
                newGridColumn.Attributes["noSkip"] = element.Attributes["noSkip"];
                newGridColumn.Attributes["datePicker"] = element.Attributes["datePicker"];
                newGridColumn.Attributes["contextualHelpValue"] = element.Attributes["contextualHelpValue"];
                newGridColumn.Attributes["descriptionThemeClass"] = element.Attributes["descriptionThemeClass"];
                newGridColumn.Attributes["description"] = element.Attributes["description"];
                newGridColumn.Attributes["alternateText"] = element.Attributes["alternateText"];
                newGridColumn.Attributes["name"] = element.Attributes["name"];
                newGridColumn.Attributes["inviteMessage"] = element.Attributes["inviteMessage"];
                newGridColumn.Attributes["visible"] = element.Attributes["visible"];
                newGridColumn.Attributes["themeClass"] = element.Attributes["themeClass"];
                newGridColumn.Attributes["readOnly"] = element.Attributes["readOnly"];

                // Each child of the source variable is cloned with the new column passed to
                // CreateClone, and the copy is added under that column.
                element.Children.ForEach(child =>
                    newGridColumn.Children.AddElement((PatternInstanceElement)child.CreateClone(newGridColumn))
                );
            }

            // Restores the old position. For example, a level at index 2 among five children is
            // removed, the new one is appended as the fifth, and it is then moved back to index 2.
            parent.Children.MoveElement(newLevelGrid, index);
        }

        private void ConvertGridToFreeStyle()
        {
            // Levels
            PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
            int index = this.BaseElement.Index;
            parent.Children.Remove(this.BaseElement);

            PatternInstanceElement newLevelFreeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
            newLevelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
            newLevelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

            // Attributes
            PatternInstanceElement attributes = (PatternInstanceElement)newLevelFreeStyle.Children.AddNewElement("attributes");
            // Derives the group name from the level name, so a grid level named Orders yields
            // Converted_Orders_FromGrid.
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);
            // Attribute elements from any depth of the grid level are flattened into the one new
            // attribute group.
            this.BaseElement.SelectElements(".//attribute").ForEach(att =>
                attributes.Children.AddElement((PatternInstanceElement)att.CreateClone(attributes))
            );

            // Variables
            foreach (PatternInstanceElement element in this.BaseElement.SelectElements(".//variable"))
            {
                // Uses the same property set as the grid conversion, so both directions carry the
                // same variable properties.
                PatternInstanceElement newGridColumn = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                newGridColumn.Attributes["basedOn"] = element.Attributes["basedOn"];

                newGridColumn.Attributes["tooltip"] = element.Attributes["tooltip"];
                newGridColumn.Attributes["format"] = element.Attributes["format"];
                newGridColumn.Attributes["noSkip"] = element.Attributes["noSkip"];
                newGridColumn.Attributes["datePicker"] = element.Attributes["datePicker"];
                newGridColumn.Attributes["contextualHelpValue"] = element.Attributes["contextualHelpValue"];
                newGridColumn.Attributes["descriptionThemeClass"] = element.Attributes["descriptionThemeClass"];
                newGridColumn.Attributes["description"] = element.Attributes["description"];
                newGridColumn.Attributes["alternateText"] = element.Attributes["alternateText"];
                newGridColumn.Attributes["name"] = element.Attributes["name"];
                newGridColumn.Attributes["inviteMessage"] = element.Attributes["inviteMessage"];
                newGridColumn.Attributes["visible"] = element.Attributes["visible"];
                newGridColumn.Attributes["themeClass"] = element.Attributes["themeClass"];
                newGridColumn.Attributes["readOnly"] = element.Attributes["readOnly"];

                element.Children.ForEach(child =>
                    newGridColumn.Children.AddElement((PatternInstanceElement)child.CreateClone(newGridColumn))
                );
            }

            // Places the free-style level where the grid level stood.
            parent.Children.MoveElement(newLevelFreeStyle, index);
        }
    }
}
