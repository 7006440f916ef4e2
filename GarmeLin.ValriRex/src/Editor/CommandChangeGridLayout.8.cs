/*
 * Toggles a pattern-instance element between a free-style level and a grid level by swapping it
 * for a newly built element of the other type in the same place under its parent. Exec picks the
 * direction from the element's type, and each conversion follows the same order: remember the
 * index, detach the old element, build the replacement, then move it into that index. Attribute
 * elements anywhere below the old element are cloned into one container, and variables are rebuilt
 * by copying a fixed set of properties and cloning their children.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        override public string Text => Resources.Messages.CmdChangeGridLayout;

        /// <summary>
        /// Returning null means the command shows no icon.
        /// </summary>
        public override Image Image => null;

        /// <summary>
        /// Always enabled, whatever the command data holds, so the toggle is offered for any
        /// element this command is attached to.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // Only the levelFreeStyle type (matched regardless of case) goes to the grid conversion;
            // every other type is treated as a grid and converted to free style.
            if (string.Equals(BaseElement.Type, "levelFreeStyle", System.StringComparison.OrdinalIgnoreCase))
                ConvertFreeStyleToGrid();
            else
                ConvertGridToFreeStyle();
        }

        private void ConvertGridToFreeStyle()
        {
            // The index is read before Remove because the removed element's position is needed
            // later to put the replacement in the same place.
            PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
            int index = BaseElement.Index;
            // BaseElement stays referenced after removal, so its attributes and descendants are
            // still read below to fill the replacement.
            parent.Children.Remove(BaseElement);

            PatternInstanceElement element = parent.Children.AddNewElement("levelFreeStyle");
            element.Attributes["name"] = BaseElement.Attributes["name"];
            element.Attributes["description"] = BaseElement.Attributes["description"];

            PatternInstanceElement attributes = element.Children.AddNewElement("attributes");
            // The container name records where it came from, e.g. a grid named Orders yields
            // Converted_Orders_FromGrid.
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
            // The .// path matches attribute elements at any depth, so nested ones all end up as
            // direct children of this single container; each clone is created with the new
            // container as its parent.
            BaseElement.SelectElements(".//attribute").ForEach((att) => attributes.Children.AddElement(att.CreateClone(attributes)));

            // Variables are rebuilt rather than cloned whole: only the fourteen properties listed
            // below carry over, and any other property on the old variable is dropped.
            foreach (PatternInstanceElement oldElement in BaseElement.SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
                newVar.Attributes["name"] = oldElement.Attributes["name"];
                newVar.Attributes["basedOn"] = oldElement.Attributes["basedOn"];
                newVar.Attributes["description"] = oldElement.Attributes["description"];
                newVar.Attributes["visible"] = oldElement.Attributes["visible"];
                newVar.Attributes["noSkip"] = oldElement.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = oldElement.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = oldElement.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = oldElement.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = oldElement.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = oldElement.Attributes["alternateText"];
                newVar.Attributes["format"] = oldElement.Attributes["format"];
                newVar.Attributes["datePicker"] = oldElement.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = oldElement.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = oldElement.Attributes["descriptionThemeClass"];
                // Child elements of the variable are cloned with the new variable as their parent,
                // so nested content under it is kept.
                oldElement.Children.ForEach((ch) => newVar.Children.AddElement(ch.CreateClone(newVar)));
            }
            // Restores the replacement to the old element's saved index so sibling order under the
            // parent does not change.
            parent.Children.MoveElement(element, index);
        }

        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
            int index = BaseElement.Index;
            parent.Children.Remove(BaseElement);

            PatternInstanceElement element = parent.Children.AddNewElement("levelGrid");
            element.Attributes["name"] = BaseElement.Attributes["name"];
            element.Attributes["description"] = BaseElement.Attributes["description"];

            // The copied attributes and variables go into the new grid's first child, so this
            // needs AddNewElement("levelGrid") to have created at least one child; FirstOrDefault
            // gives null otherwise and the next line would fail.
            PatternInstanceElement columns = element.Children.FirstOrDefault();
            BaseElement.SelectElements(".//attribute").ForEach((att) => columns.Children.AddElement(att.CreateClone(columns)));

            // Same variable rebuild as in the grid-to-free-style direction, with the grid's first
            // child as the target instead of a named attributes container.
            foreach (PatternInstanceElement oldElement in BaseElement.SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = oldElement.Attributes["name"];
                newVar.Attributes["basedOn"] = oldElement.Attributes["basedOn"];
                newVar.Attributes["description"] = oldElement.Attributes["description"];
                newVar.Attributes["visible"] = oldElement.Attributes["visible"];
                newVar.Attributes["noSkip"] = oldElement.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = oldElement.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = oldElement.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = oldElement.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = oldElement.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = oldElement.Attributes["alternateText"];
                newVar.Attributes["format"] = oldElement.Attributes["format"];
                newVar.Attributes["datePicker"] = oldElement.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = oldElement.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = oldElement.Attributes["descriptionThemeClass"];
                oldElement.Children.ForEach((ch) => newVar.Children.AddElement(ch.CreateClone(newVar)));
            }
            // Puts the new grid at the position the free-style element occupied before removal.
            parent.Children.MoveElement(element, index);
        }
    }
}
