/*
 * Switches the pattern element the command acts on between a free-style level and a grid level.
 * Exec picks the direction from the element's type. Each converter removes the element from its
 * parent and builds a replacement of the other kind. It copies the name, the description, every
 * nested attribute and every nested variable into that replacement, then moves it back to the old
 * position. Both converters keep reading the removed element, so it must stay readable after it
 * leaves its parent.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    class CommandChangeGridLayout : PatternEditorCommand
    { 
        /// <summary>
        /// Menu text comes from the resource messages, and no icon is supplied.
        /// </summary>
        public override string Text { get { return Messages.CmdChangeGridLayout; } }
        public override System.Drawing.Image Image { get { return null; } }

        /// <summary>
        /// The command is enabled in every case, with no check on the element's type.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Each call replaces BaseElement in its parent with an element of the other layout,
        /// carrying over only what the converters copy.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            // The comparison ignores case. Any other type, grid or not, goes down
            // the grid-to-free-style path.
            if (string.Equals(BaseElement.Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
            {
                ConvertFreeStyleToGrid();
            }
            else
            {
                ConvertGridToFreeStyle();
            }
        }

        void ConvertGridToFreeStyle()
        {
            var parent = BaseElement.Parent;
            // The position is read before Remove, so MoveElement can put the replacement back in
            // the same slot at the end.
            var baseIndex = BaseElement.Index;
            parent.Children.Remove(BaseElement);
            var newFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
            newFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
            newFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];
            var attributes = newFreeStyle.Children.AddNewElement("attributes");
            // For a grid named Orders, the new group is named Converted_Orders_FromGrid.
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);
            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att =>
            {
                attributes.Children.AddElement(att.CreateClone(attributes));
            });
            // Only the fourteen attributes set below are carried over to each new variable, and
            // any other attribute on it is dropped. Its child elements are cloned as they are.
            foreach (var var in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                var newVar = attributes.Children.AddNewElement("variable");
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
                var.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
            }
            // Moving the new level to the old index keeps the parent's children in their former
            // order.
            parent.Children.MoveElement(newFreeStyle, baseIndex);
        }

        void ConvertFreeStyleToGrid()
        {
            var parent = BaseElement.Parent;
            var baseIndex = BaseElement.Index;
            parent.Children.Remove(BaseElement);
            var newGrid = parent.Children.AddNewElement("levelGrid");
            newGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
            newGrid.Attributes["description"] = this.BaseElement.Attributes["description"];
            // Columns is whatever first child the new grid already has after AddNewElement, and
            // the copies below need it to be non-null. Unlike the free-style path, no named group
            // is created here.
            PatternInstanceElement columns = newGrid.Children.FirstOrDefault();
            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att =>
            {
                columns.Children.AddElement(att.CreateClone(columns));
            });
            // Variables are rebuilt the same way as in ConvertGridToFreeStyle, but placed under
            // columns.
            foreach (var var in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                var newVar = columns.Children.AddNewElement("variable");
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
                var.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
            }
            // The grid takes the removed free-style level's former index among its siblings.
            parent.Children.MoveElement(newGrid, baseIndex);
        }
    }
}
