/*
 * Switches a pattern instance's level between a free-style layout and a grid layout as an editor
 * command. Exec picks the direction from the current element's type. Each conversion removes that
 * element from its parent instance and builds a replacement level with the same name and
 * description. It then clones every descendant attribute element into the replacement, rebuilds
 * every descendant variable there, and moves the replacement back to the old element's position.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    public class CommandChangeGridLayout : PatternEditorCommand
    {
        /// <summary>
        /// The menu caption is read from the resource messages.
        /// </summary>
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdChangeGridLayout;
            }
        }

        /// <summary>
        /// The command is reported as enabled for every element, without looking at its type or at
        /// the command data.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Only an exact type string of LevelFreeStyle goes to the grid conversion; every other
        /// type goes to the free-style conversion.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            // If Element Type is LevelFreeStyle convert to LevelGrid 
            if (this.BaseElement.Type == "LevelFreeStyle")
            {
                ConvertFreeStyleToGrid();
            }
            // Otherwise convert to LevelFreeStyle
            else
            {
                ConvertGridToFreeStyle();
            }
        }

        /// <summary>
        /// Builds a levelFreeStyle holding a single attributes group, and copies into that group
        /// the attribute and variable elements found at any depth under the current element.
        /// </summary>
        private void ConvertGridToFreeStyle()
        {
            PatternInstanceElement instance = (PatternInstanceElement)this.BaseElement.Parent;
            // The position is recorded before the removal below, so MoveElement at the end can put
            // the new level back in the same place.
            int index = this.BaseElement.Index;

            // Copy Name and Description (grid > levelFreeStyle)
            instance.Children.Remove(this.BaseElement);
            // The removed element is still read after this point, for its name, description and
            // descendants.
            var levelFreeStyle = instance.Children.AddNewElement("levelFreeStyle");
            levelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
            levelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

            var attributes = levelFreeStyle.Children.AddNewElement("attributes");
            // The group name wraps the old level's name, so a grid named Orders yields a group
            // named Converted_Orders_FromGrid.
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

            // Copy the attributes into the new attributes group
            this.BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

            // Copy the variables to the attributes group (variable > levelFreeStyle > attributes)
            foreach (var variable in this.BaseElement.SelectElements(".//variable"))
            {
                // Variables are rebuilt rather than cloned whole: a new variable gets fourteen
                // named properties copied one by one, then clones of all the source variable's
                // children. Because attributes were added first, they come before every variable
                // in the group, whatever their order in the source.
                var attrib = attributes.Children.AddNewElement("variable");

                // Copy attribute properties
                attrib.Attributes["name"] = variable.Attributes["name"];
                attrib.Attributes["basedOn"] = variable.Attributes["basedOn"];
                attrib.Attributes["description"] = variable.Attributes["description"];
                attrib.Attributes["visible"] = variable.Attributes["visible"];
                attrib.Attributes["noSkip"] = variable.Attributes["noSkip"];
                attrib.Attributes["readOnly"] = variable.Attributes["readOnly"];
                attrib.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                attrib.Attributes["tooltip"] = variable.Attributes["tooltip"];
                attrib.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                attrib.Attributes["alternateText"] = variable.Attributes["alternateText"];
                attrib.Attributes["format"] = variable.Attributes["format"];
                attrib.Attributes["datePicker"] = variable.Attributes["datePicker"];
                attrib.Attributes["themeClass"] = variable.Attributes["themeClass"];
                attrib.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];

                // Copy the variable's children
                variable.Children.ForEach(child => attrib.Children.AddElement(child.CreateClone(attrib)));
            }

            // Moves the new level from where AddNewElement placed it to the recorded index. For
            // example, a grid that was the third child (index 2) is replaced by a free-style level
            // at index 2.
            instance.Children.MoveElement(levelFreeStyle, index);
        }

        /// <summary>
        /// Mirrors ConvertGridToFreeStyle, but copies into the new grid's first child instead of a
        /// newly added attributes group.
        /// </summary>
        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement instance = (PatternInstanceElement)this.BaseElement.Parent;
            int index = this.BaseElement.Index;

            // Copy Name and Description (levelFreeStyle > levelGrid)
            instance.Children.Remove(this.BaseElement);
            var levelGrid = instance.Children.AddNewElement("levelGrid");
            levelGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
            levelGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

            // No container is added here, so this relies on AddNewElement creating levelGrid with
            // at least one child already present.
            var columns = levelGrid.Children.FirstOrDefault();

            // Copy the attributes into the grid columns
            this.BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

            // Copy the variables to the columns (levelFreeStyle > variable > columns > variable)
            foreach (var variable in this.BaseElement.SelectElements(".//variable"))
            {
                // Same fourteen-property copy as in the free-style conversion, added after all the
                // cloned attributes.
                var attrib = columns.Children.AddNewElement("variable");

                // Copy attribute properties
                attrib.Attributes["name"] = variable.Attributes["name"];
                attrib.Attributes["basedOn"] = variable.Attributes["basedOn"];
                attrib.Attributes["description"] = variable.Attributes["description"];
                attrib.Attributes["visible"] = variable.Attributes["visible"];
                attrib.Attributes["noSkip"] = variable.Attributes["noSkip"];
                attrib.Attributes["readOnly"] = variable.Attributes["readOnly"];
                attrib.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                attrib.Attributes["tooltip"] = variable.Attributes["tooltip"];
                attrib.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                attrib.Attributes["alternateText"] = variable.Attributes["alternateText"];
                attrib.Attributes["format"] = variable.Attributes["format"];
                attrib.Attributes["datePicker"] = variable.Attributes["datePicker"];
                attrib.Attributes["themeClass"] = variable.Attributes["themeClass"];
                attrib.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];

                // Copy the variable's children
                variable.Children.ForEach(child => attrib.Children.AddElement(child.CreateClone(attrib)));
            }

            // Restores the original position so the layout change does not reorder the instance's
            // levels.
            instance.Children.MoveElement(levelGrid, index);
        }
    }
}
