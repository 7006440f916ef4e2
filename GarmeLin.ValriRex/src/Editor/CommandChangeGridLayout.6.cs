/*
 * Switches a pattern-instance level between a free-style layout and a grid layout by rebuilding it
 * as a new element in the same place. Exec picks the direction from the base element's Type. Each
 * converter then removes the base element from its parent and creates the replacement, copying its
 * name and description. It clones every descendant attribute element and rebuilds each descendant
 * variable from a fixed set of fourteen properties plus cloned children. Finally it moves the
 * replacement to the original index. The command is always enabled and shows no image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using GarmeLin.ValriRex.Resources;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;

using System.Drawing;
using Jalnora.Packages.Patterns;

namespace GarmeLin.ValriRex.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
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

        /// <summary>
        /// Reports the command as enabled, whatever the element or command data.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }
        public override void Exec(CommandData cmdData)
        {
            // Only the exact Type "LevelFreeStyle" takes the grid path. Any other type is treated
            // as a grid and converted to free style.
            if (this.BaseElement.Type == "LevelFreeStyle")
            {
                // From free style we need to convert to grid.

                ConvertFreeStyleToGrid();
            }
            else
            {
                // From grid we need to convert to free style.

                ConvertGridToFreeStyle();
            }
        }
        private void ConvertGridToFreeStyle()
        {
            // Move level free style.

            PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
            // The index is captured before removal so the replacement can return to the same
            // position among its siblings. Later lines still read the removed element through
            // BaseElement.
            int index = this.BaseElement.Index;
            parent.Children.Remove(this.BaseElement);

            PatternInstanceElement levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
            levelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
            levelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

            PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
            // Example: a grid named Orders yields an attributes child named
            // Converted_Orders_FromGrid.
            attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

            // The .//attribute query matches attribute elements at any depth, so nested ones are
            // flattened into this single attributes container. Each clone gets attributes as its
            // new parent.
            this.BaseElement.SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
            {
                attributes.Children.AddElement(att.CreateClone(attributes));
            });

            // Convert Grid to free Style.

            foreach (PatternInstanceElement sourceRow in this.BaseElement.SelectElements(".//variable"))
            {
                // Each variable is rebuilt rather than cloned. Only the fourteen listed properties
                // are copied, so any other property on the source variable is dropped, while its
                // child elements are cloned below.
                PatternInstanceElement destRow = attributes.Children.AddNewElement("variable");
                destRow.Attributes["name"] = sourceRow.Attributes["name"];
                destRow.Attributes["datePicker"] = sourceRow.Attributes["datePicker"];
                destRow.Attributes["format"] = sourceRow.Attributes["format"];
                destRow.Attributes["description"] = sourceRow.Attributes["description"];
                destRow.Attributes["tooltip"] = sourceRow.Attributes["tooltip"];
                destRow.Attributes["visible"] = sourceRow.Attributes["visible"];
                destRow.Attributes["themeClass"] = sourceRow.Attributes["themeClass"];
                destRow.Attributes["descriptionThemeClass"] = sourceRow.Attributes["descriptionThemeClass"];
                destRow.Attributes["readOnly"] = sourceRow.Attributes["readOnly"];
                destRow.Attributes["alternateText"] = sourceRow.Attributes["alternateText"];
                destRow.Attributes["contextualHelpValue"] = sourceRow.Attributes["contextualHelpValue"];
                destRow.Attributes["inviteMessage"] = sourceRow.Attributes["inviteMessage"];
                destRow.Attributes["noSkip"] = sourceRow.Attributes["noSkip"];
                destRow.Attributes["basedOn"] = sourceRow.Attributes["basedOn"];

                sourceRow.Children.ForEach(delegate(PatternInstanceElement child)
                {
                    destRow.Children.AddElement(child.CreateClone(destRow));
                });
            }

            // Moving the new level last puts it at the removed element's index.
            parent.Children.MoveElement(levelFreeStyle, index);
        }


        private void ConvertFreeStyleToGrid()
        { 
            // Move level free style.

            PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
            int index = this.BaseElement.Index;
            parent.Children.Remove(this.BaseElement);

            PatternInstanceElement newGrid = parent.Children.AddNewElement("levelGrid");
            newGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
            newGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

            // The attribute and variable copies go into the grid's first child. This step depends
            // on AddNewElement giving the new levelGrid at least one child; otherwise newColumns
            // is null.
            PatternInstanceElement newColumns = newGrid.Children.FirstOrDefault();

            this.BaseElement.SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
            {
                newColumns.Children.AddElement(att.CreateClone(newColumns));
            });

            // Convert free style in grid.
            foreach (PatternInstanceElement att in this.BaseElement.SelectElements(".//variable"))
            {
                // As in the reverse path, variables from any depth are rebuilt with the same
                // fourteen properties and cloned children. All of them become direct children of
                // newColumns.
                PatternInstanceElement newVar = newColumns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = att.Attributes["name"];
                newVar.Attributes["datePicker"] = att.Attributes["datePicker"];
                newVar.Attributes["format"] = att.Attributes["format"];
                newVar.Attributes["description"] = att.Attributes["description"];
                newVar.Attributes["tooltip"] = att.Attributes["tooltip"];
                newVar.Attributes["visible"] = att.Attributes["visible"];
                newVar.Attributes["themeClass"] = att.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
                newVar.Attributes["readOnly"] = att.Attributes["readOnly"];
                newVar.Attributes["alternateText"] = att.Attributes["alternateText"];
                newVar.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
                newVar.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
                newVar.Attributes["noSkip"] = att.Attributes["noSkip"];
                newVar.Attributes["basedOn"] = att.Attributes["basedOn"];

                att.Children.ForEach(delegate(PatternInstanceElement child)
                {
                    newVar.Children.AddElement(child.CreateClone(newVar));
                });
            }

            // Restores the original sibling position, matching the grid-to-free-style path.
            parent.Children.MoveElement(newGrid, index);
        }
    }
}
