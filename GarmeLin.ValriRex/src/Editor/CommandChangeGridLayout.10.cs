/*
 * Toggles a pattern instance level between a free-style layout and a grid layout. Exec picks the
 * direction from the current element's type, and both conversions run the same steps: remember the
 * element's position in its parent, remove it, add a replacement of the other kind under the same
 * parent, and copy over name and description. They then clone every attribute descendant and
 * rebuild every variable descendant into one container, and finally move the replacement back to
 * the remembered position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandChangeGridLayout : PatternEditorCommand
    {
        /// <summary>
        /// Menu caption comes from the resource messages rather than a literal.
        /// </summary>
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Messages.CmdChangeGridLayout; }
        }

        /// <summary>
        /// No icon is supplied for this command.
        /// </summary>
        public override Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Enabled unconditionally, whatever cmdData holds, so the command is offered for any
            // element it is attached to.
            status.State = CommandState.Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            // Exact, case-sensitive string match: only Type "LevelFreeStyle" goes to grid, and
            // every other type, grid included, goes to free-style.
            if (BaseElement.Type == "LevelFreeStyle")
                ConvertFreeStyleToGrid();
            else
                ConvertGridToFreeStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertGridToFreeStyle()
        {
            PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
            // Captured before removal, because the new element is added through AddNewElement and
            // only MoveElement at the end puts it back in this slot; e.g. a level at index 2 of 5
            // comes back at index 2.
            int index = BaseElement.Index;

            parent.Children.Remove(BaseElement);

            PatternInstanceElement instance = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
            // BaseElement is still read after it was removed from parent, serving as the source
            // for every copy below.
            instance.Attributes["name"] = BaseElement.Attributes["name"];
            instance.Attributes["description"] = BaseElement.Attributes["description"];

            PatternInstanceElement attributes = (PatternInstanceElement)instance.Children.AddNewElement("attributes");
            // The container name is derived from the level's name, e.g. "Orders" gives
            // "Converted_Orders_FromGrid".
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
            {
                // The ".//attribute" query finds attributes at any depth, and each clone is
                // parented to the single new container, so any nesting in the grid is flattened.
                attributes.Children.AddElement(att.CreateClone(attributes));
            });

            foreach (PatternInstanceElement container in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                // Variables are rebuilt, not cloned: only the fourteen properties listed here
                // carry over, and anything else on the source variable is not copied.
                PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                newVar.Attributes["name"] = container.Attributes["name"];
                newVar.Attributes["basedOn"] = container.Attributes["basedOn"];
                newVar.Attributes["description"] = container.Attributes["description"];
                newVar.Attributes["visible"] = container.Attributes["visible"];
                newVar.Attributes["noSkip"] = container.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = container.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = container.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = container.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = container.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = container.Attributes["alternateText"];
                newVar.Attributes["format"] = container.Attributes["format"];
                newVar.Attributes["datePicker"] = container.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = container.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = container.Attributes["descriptionThemeClass"];

                container.Children.ForEach(delegate(PatternInstanceElement child)
                {
                    // Children are cloned with newVar as parent, so the variable's subtree keeps
                    // its shape under the rebuilt element.
                    newVar.Children.AddElement(child.CreateClone(newVar));
                });
            }

            // Restores the original ordering among the parent's children.
            parent.Children.MoveElement(instance, index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement parent = (PatternInstanceElement)BaseElement.Parent;
            int index = BaseElement.Index;

            parent.Children.Remove(BaseElement);

            PatternInstanceElement instance = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
            instance.Attributes["name"] = BaseElement.Attributes["name"];
            instance.Attributes["description"] = BaseElement.Attributes["description"];

            // The destination is whatever first child the new levelGrid already has. Nothing is
            // added here, so attributes and variables go into that existing child.
            PatternInstanceElement columns = instance.Children.FirstOrDefault();

            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
            {
                // As in the other direction, attributes from any depth of the free-style level end
                // up as direct children of one container.
                columns.Children.AddElement(att.CreateClone(columns));
            });

            foreach (PatternInstanceElement flow in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                // The property list mirrors the one in ConvertGridToFreeStyle, so a property added
                // to one direction must be added to the other for round trips to keep it.
                PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = flow.Attributes["name"];
                newVar.Attributes["basedOn"] = flow.Attributes["basedOn"];
                newVar.Attributes["description"] = flow.Attributes["description"];
                newVar.Attributes["visible"] = flow.Attributes["visible"];
                newVar.Attributes["noSkip"] = flow.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = flow.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = flow.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = flow.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = flow.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = flow.Attributes["alternateText"];
                newVar.Attributes["format"] = flow.Attributes["format"];
                newVar.Attributes["datePicker"] = flow.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = flow.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = flow.Attributes["descriptionThemeClass"];

                flow.Children.ForEach(delegate(PatternInstanceElement child)
                {
                    newVar.Children.AddElement(child.CreateClone(newVar));
                });
            }

            // Puts the grid level back at the index the free-style level held.
            parent.Children.MoveElement(instance, index);
        }
    }
}
