/*
 * Switches a pattern instance element between a free-style level and a grid level by replacing it
 * with a newly built element at the same position among its parent's children. Exec picks the
 * direction from the element's type, and both conversions follow the same order: remember the
 * index, detach the old node, add the new element, copy its descendant attributes and variables
 * into a container, then move the new element back to the saved index.
 */
using System;
using System.Drawing;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    /// <summary>
    /// This class is used to change the layout of a grid between grid and free style.
    /// </summary>
    class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // The caption comes from the resource messages, not a literal.
                return Messages.CmdChangeGridLayout;
            }
        }

        public override Image Image
        {
            get
            {
                return null;
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Every query reports the command as disabled, whatever the command data or current
            // element.
            status.State = CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // This is an exact, case-sensitive string comparison, so every type other than this
            // one goes to the grid-to-free-style branch.
            if (this.BaseElement.Type == "LevelFreeStyle")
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
            PatternInstanceElement gridnode = this.BaseElement;
            PatternInstanceElement gridparent = gridnode.Parent;
            // The index is read before removal because the new element is appended at the end; for
            // a node at index 2 of 4, the replacement lands at index 3 and is moved back to 2 at
            // the end.
            int gridindex = gridnode.Index;
            // After removal, the local reference is still the source for every read and copy
            // below.
            gridparent.Children.Remove(gridnode);

            PatternInstanceElement levelfreeStyle = gridparent.Children.AddNewElement("levelFreeStyle");
            levelfreeStyle.Attributes["name"] = gridnode.Attributes["name"];
            levelfreeStyle.Attributes["description"] = gridnode.Attributes["description"];

            PatternInstanceElement attributes = levelfreeStyle.Children.AddNewElement("attributes");
            // For a grid named Orders, this container is named Converted_Orders_FromGrid.
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", gridnode.Attributes["name"]);

            // The .//attribute path matches descendants at any depth, so nested attributes are
            // flattened into this one container as whole clones parented to it.
            gridnode.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

            foreach (PatternInstanceElement variable in gridnode.SelectElements(".//variable"))
            {
                // Variables are rebuilt instead of cloned, so only the fields listed below are
                // copied from the source variable.
                PatternInstanceElement cloneVariable = attributes.Children.AddNewElement("variable");

                cloneVariable.Attributes["name"] = variable.Attributes["name"];
                cloneVariable.Attributes["basedOn"] = variable.Attributes["basedOn"];
                cloneVariable.Attributes["description"] = variable.Attributes["description"];
                cloneVariable.Attributes["visible"] = variable.Attributes["visible"];
                cloneVariable.Attributes["noSkip"] = variable.Attributes["noSkip"];
                cloneVariable.Attributes["readOnly"] = variable.Attributes["readOnly"];
                cloneVariable.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                cloneVariable.Attributes["tooltip"] = variable.Attributes["tooltip"];
                cloneVariable.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                cloneVariable.Attributes["alternateText"] = variable.Attributes["alternateText"];
                cloneVariable.Attributes["format"] = variable.Attributes["format"];
                cloneVariable.Attributes["datePicker"] = variable.Attributes["datePicker"];
                cloneVariable.Attributes["themeClass"] = variable.Attributes["themeClass"];
                cloneVariable.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];

                // Each child is cloned with the new variable as its parent, which keeps the
                // variable's nested content under the rebuilt node.
                variable.Children.ForEach(ch => cloneVariable.Children.AddElement(ch.CreateClone(cloneVariable)));
            }

            // Puts the new element back into the slot the removed node held.
            gridparent.Children.MoveElement(levelfreeStyle, gridindex);
        }

        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement gridnode = this.BaseElement;
            PatternInstanceElement gridparent = gridnode.Parent;
            int gridindex = gridnode.Index;
            gridparent.Children.Remove(gridnode);

            PatternInstanceElement levelGrid = gridparent.Children.AddNewElement("levelGrid");
            levelGrid.Attributes["name"] = gridnode.Attributes["name"];
            levelGrid.Attributes["description"] = gridnode.Attributes["description"];
            // No container is created here: the first child the new levelGrid has after
            // AddNewElement receives every copied attribute and variable.
            PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

            // Same depth-independent selection as the grid-to-free-style path, flattening
            // attributes found anywhere under the free-style node into the first child.
            gridnode.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

            foreach (PatternInstanceElement variable in gridnode.SelectElements(".//variable"))
            {
                // Rebuilt with the same fixed field list as in ConvertGridToFreeStyle, so the two
                // directions carry identical variable fields.
                PatternInstanceElement cloneVariable = columns.Children.AddNewElement("variable");
                cloneVariable.Attributes["name"] = variable.Attributes["name"];
                cloneVariable.Attributes["basedOn"] = variable.Attributes["basedOn"];
                cloneVariable.Attributes["description"] = variable.Attributes["description"];
                cloneVariable.Attributes["visible"] = variable.Attributes["visible"];
                cloneVariable.Attributes["noSkip"] = variable.Attributes["noSkip"];
                cloneVariable.Attributes["readOnly"] = variable.Attributes["readOnly"];
                cloneVariable.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                cloneVariable.Attributes["tooltip"] = variable.Attributes["tooltip"];
                cloneVariable.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                cloneVariable.Attributes["alternateText"] = variable.Attributes["alternateText"];
                cloneVariable.Attributes["format"] = variable.Attributes["format"];
                cloneVariable.Attributes["datePicker"] = variable.Attributes["datePicker"];
                cloneVariable.Attributes["themeClass"] = variable.Attributes["themeClass"];
                cloneVariable.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                variable.Children.ForEach(ch => cloneVariable.Children.AddElement(ch.CreateClone(cloneVariable)));
            }

            // Restores the original position, since the new grid was appended after the other
            // children.
            gridparent.Children.MoveElement(levelGrid, gridindex);
        }
    }
}
