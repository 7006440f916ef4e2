/*
 * Swaps a pattern element between a grid layout and a free-style layout in the pattern editor.
 * Exec checks the type of BaseElement and runs one of two mirrored conversions. Each conversion
 * removes BaseElement from its parent and adds an element of the other layout. It then copies the
 * name and description, clones every nested attribute and rebuilds every nested variable into one
 * container. Last, it moves the new element into the slot BaseElement held, and all copying reads
 * from BaseElement after it has been detached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        /// <summary>
        /// The caption comes from the localized Messages resource.
        /// </summary>
        public override string Text
        {
            get { return Messages.CmdChangeGridLayout; }
        }
        public override Image Image
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Reports the command as enabled for any element, so BaseElement's type is checked only
        /// later, in Exec.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // Only the type "LevelFreeStyle", in any letter case, goes to the grid conversion.
            // Every other element type is converted to free style.
            if (string.Equals(BaseElement.Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
            {
                ConvertFreeStyleToGrid();
            }
            else
            {
                ConvertGridToFreeStyle();
            }
        }
        /// <summary>
        /// Replaces BaseElement with a "levelFreeStyle" element under the same parent, creating its
        /// own "attributes" container to gather the copied content.
        /// </summary>
        private void ConvertGridToFreeStyle()
        {
            // This local holds the parent of BaseElement, which receives the replacement.
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement levelGrid = BaseElement.Parent;
            // Read before removal so the replacement can take BaseElement's place: if BaseElement
            // sat at index 2, the new element ends at index 2 after MoveElement.
            int index = BaseElement.Index;

            levelGrid.Children.Remove(BaseElement);

            Jalnora.Packages.Patterns.Objects.PatternInstanceElement levelFreeStyle = levelGrid.Children.AddNewElement("levelFreeStyle");
            levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
            levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

            Jalnora.Packages.Patterns.Objects.PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");
            // A source named "Orders" gives the container the name "Converted_Orders_FromGrid".
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

            // The ".//attribute" path gathers attribute elements nested at any depth, so
            // attributes from different sub-levels end up side by side in one container, each
            // cloned with that container as owner.
            BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

            // Variables are rebuilt rather than cloned: only the fourteen attributes listed below
            // carry over, and any other attribute is left behind, while the variable's children
            // are cloned whole.
            foreach (Jalnora.Packages.Patterns.Objects.PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
            {
                var newVar = attributes.Children.AddNewElement("variable");
                newVar.Attributes["name"] = variable.Attributes["name"];
                newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
                newVar.Attributes["description"] = variable.Attributes["description"];
                newVar.Attributes["visible"] = variable.Attributes["visible"];
                newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
                newVar.Attributes["format"] = variable.Attributes["format"];
                newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                variable.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
            }
            // Restores the captured position, so the swap keeps the order of the parent's other
            // children.
            levelGrid.Children.MoveElement(levelFreeStyle, index);
        }

        /// <summary>
        /// Replaces BaseElement with a "levelGrid" element; here the local named levelFreeStyle is
        /// the parent, not a free-style level.
        /// </summary>
        private void ConvertFreeStyleToGrid()
        {
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement levelGrid;
            int index;
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement levelFreeStyle;

            levelFreeStyle = BaseElement.Parent;
            index = BaseElement.Index;

            levelFreeStyle.Children.Remove(BaseElement);

            levelGrid = levelFreeStyle.Children.AddNewElement("levelGrid");
            levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
            levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

            // No container is created here; clones go into the first child the new grid element
            // already holds, so this path depends on such a child existing.
            var columns = levelGrid.Children.FirstOrDefault();
            BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

            // This field-by-field copy matches the free-style path, so a new variable attribute
            // has to be added to both lists to survive conversion in either direction.
            foreach (var variable in BaseElement.SelectElements(".//variable"))
            {
                var newVar = columns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = variable.Attributes["name"];
                newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
                newVar.Attributes["description"] = variable.Attributes["description"];
                newVar.Attributes["visible"] = variable.Attributes["visible"];
                newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
                newVar.Attributes["format"] = variable.Attributes["format"];
                newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                variable.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
            }
            // Puts the grid where BaseElement stood, using the index read before removal.
            levelFreeStyle.Children.MoveElement(levelGrid, index);
        }
    }
}
