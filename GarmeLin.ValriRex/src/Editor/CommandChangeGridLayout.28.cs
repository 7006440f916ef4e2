/*
 * Provides a pattern editor command that switches a level between a free-style layout and a grid
 * layout in place. Exec reads the selected element's type and calls one of two converters. Both
 * converters follow the same order: remember the level's parent and index, detach the level, add a
 * replacement level of the other kind, copy its name and description, clone every descendant
 * attribute, rebuild every descendant variable, and move the replacement back to the remembered
 * index. After the old element is removed, all copying still reads from it through BaseElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Artech.Architecture.Common.Entities;
using Artech.Packages.Patterns;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Commands;
using System.Drawing;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
    {		
        /// <summary>
        /// The menu label comes from the Messages resource rather than a literal string.
        /// </summary>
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
                // Returning null means the command shows no icon.
                return null;
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The command is enabled in every case, whatever cmdData holds and whatever element is
            // selected.
            status.State = CommandState.Enabled;
            return;
        }

        public override void Exec(CommandData cmdData)
        {
            // Only an element of type "LevelFreeStyle", in any letter case, goes to a grid. Any other type, including a
            // grid, is treated as a grid and converted to free style.
            if (string.Equals(((PatternInstanceElement)BaseElement).Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
            {
                ConvertFreeStyleToGrid();
            }
            else
            {
                ConvertGridToFreeStyle();
            }

            return;
        }

        private void ConvertGridToFreeStyle()
        {

            // The parent and index are read before the removal below, so the replacement can be
            // put back where the old level stood.
            PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;

            // Get the level position in its parent's children.
            int var_pos = BaseElement.Index;

            // Remove the converted level
            parent.Children.Remove(((PatternInstanceElement)BaseElement));

            // Create the new level and its attributes children
            PatternInstanceElement levelFreeStyleChildren = null;
            // AddNewElement appends the new level at the end of the parent's children, so
            // MoveElement is needed at the end of the method. For example, a level at index 2
            // among five children is removed, the new level is appended last, and then it is moved
            // back to index 2.
            levelFreeStyleChildren = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
            // BaseElement has already been removed from the parent here, so its name and
            // description are read from the detached element.
            levelFreeStyleChildren.Attributes["name"] = ((PatternInstanceElement)BaseElement).Attributes["name"];

            // Set Level Description
            levelFreeStyleChildren.Attributes["description"] = ((PatternInstanceElement)BaseElement).Attributes["description"];

            PatternInstanceElement attribute = null;
            // All copied content goes under one new wrapper child. A grid named Orders gets the
            // wrapper name Converted_Orders_FromGrid.
            attribute = (PatternInstanceElement)levelFreeStyleChildren.Children.AddNewElement("attributes");
            attribute.Attributes["name"] = string.Format("Converted_{0}_FromGrid", ((PatternInstanceElement)BaseElement).Attributes["name"]);

            // Copy the attributes
            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att =>
            {
                // ".//attribute" matches attributes at any depth. Each match is cloned straight
                // into the single wrapper, so any nesting of attributes is flattened.
                attribute.Children.AddElement(att.CreateClone(attribute));
            });

            // Create the new attribute/variable
            foreach (PatternInstanceElement variable in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                // Variables are rebuilt rather than cloned. Only the fourteen properties listed
                // below are copied, and then each child of the old variable is cloned under the
                // new one.
                var newVar = (PatternInstanceElement)attribute.Children.AddNewElement("variable");
                newVar.Attributes["name"] = variable.Attributes["name"];
                newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
                newVar.Attributes["format"] = variable.Attributes["format"];
                newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
                newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
                newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
                newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
                newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                newVar.Attributes["visible"] = variable.Attributes["visible"];
                newVar.Attributes["description"] = variable.Attributes["description"];
                newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                variable.Children.ForEach(ch =>
                {
                    // Each clone is created with newVar as its parent before it is added, so the
                    // copied children belong to the new variable.
                    newVar.Children.AddElement(ch.CreateClone(newVar));
                });
            }

            // Set New element near of the converted one
            parent.Children.MoveElement(levelFreeStyleChildren, var_pos);

            return;
        }

        private void ConvertFreeStyleToGrid()
        {

            PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;

            // Get the level position in its parent's children.
            int var_pos = BaseElement.Index;

            // Remove the converted level
            parent.Children.Remove(((PatternInstanceElement)BaseElement));

            // Create the new grid level
            PatternInstanceElement levelFreeStyle = null;
            // The grid level is also appended at the end and is moved back to the old index at the
            // end of the method.
            levelFreeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
            levelFreeStyle.Attributes["name"] = ((PatternInstanceElement)BaseElement).Attributes["name"];
            levelFreeStyle.Attributes["description"] = ((PatternInstanceElement)BaseElement).Attributes["description"];
            PatternInstanceElement columns = null;
            // The code expects the newly added grid to already have a child. Its first child
            // becomes the container for all copied attributes and variables. If the grid has no
            // children, columns is null and the copies below cannot be added.
            columns = ((PatternInstanceElement)levelFreeStyle.Children.FirstOrDefault());

            // Copy the attributes
            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att =>
            {
                // As in the grid-to-free-style path, attributes from any depth of the free-style
                // level are flattened into this one container.
                columns.Children.AddElement(att.CreateClone(columns));
            });

            // Create the new attribute/variable
            foreach (PatternInstanceElement variable in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                // Variables are rebuilt with the same fixed property list as in
                // ConvertGridToFreeStyle. Any property not listed there is left unset on the new
                // variable.
                var newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = variable.Attributes["name"];
                newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
                newVar.Attributes["format"] = variable.Attributes["format"];
                newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
                newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
                newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
                newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
                newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                newVar.Attributes["visible"] = variable.Attributes["visible"];
                newVar.Attributes["description"] = variable.Attributes["description"];
                newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                variable.Children.ForEach(ch =>
                {
                    newVar.Children.AddElement(ch.CreateClone(newVar));
                });
            }

            // Set New element near of the converted one
            parent.Children.MoveElement(levelFreeStyle, var_pos);

            return;
        }

    }
}
