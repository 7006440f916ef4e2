/*
 * Switches a pattern-instance level element between a free-style layout and a grid layout from the
 * editor. Exec picks the direction from the selected element's type. Each conversion detaches the
 * old level from its parent and appends a new level of the other kind. It copies the name,
 * description, attribute elements and rebuilt variables into that new level, then moves it back to
 * the old position. The old element stays reachable through BaseElement after removal, so it can
 * be read while building the replacement.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    /// <summary>
    /// Editor command that works on the element held in BaseElement, which it casts to
    /// PatternInstanceElement throughout.
    /// </summary>
    class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdChangeGridLayout; }
        }

        /// <summary>
        /// No icon is supplied, so the command shows only its Text.
        /// </summary>
        public override Image Image
        {
            get { return null; }
        }

        /// <summary>
        /// Sets the command On for every request, whatever the element or command data.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.On;
        }

        public override void Exec(CommandData cmdData)
        {
            // Only an element whose Type equals this exact string goes to the grid conversion; any
            // other type, including a grid level, is sent to the free-style conversion.
            if (((PatternInstanceElement)BaseElement).Type == "LevelFreeStyle")
                ConvertFreeStyleToGrid();
            else
                ConvertGridToFreeStyle();
        }

        private void ConvertGridToFreeStyle()
        {
            // Parent and index are read before the removal so the new level can be put back at the
            // same slot among its siblings.
            PatternInstanceElement parent = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Parent;
            int index = ((PatternInstanceElement)BaseElement).Index;
            ((BaseCollection<PatternInstanceElement>)parent.Children).Remove((PatternInstanceElement)BaseElement);

            // The new level is appended at the end of the parent's children. Its name and
            // description come from the detached old element.
            PatternInstanceElement levelNew = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
            levelNew.Attributes["name"] = ((PatternInstanceElement)BaseElement).Attributes["name"];
            levelNew.Attributes["description"] = ((PatternInstanceElement)BaseElement).Attributes["description"];

            PatternInstanceElement attributes = (PatternInstanceElement)levelNew.Children.AddNewElement("attributes");
            // For an old level named Orders, this container is named Converted_Orders_FromGrid.
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", ((PatternInstanceElement)BaseElement).Attributes["name"]);
            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => { attributes.Children.AddElement((PatternInstanceElement)att.CreateClone(attributes)); });

            // For each variable found at any depth under the old level, a fresh variable is built
            // rather than cloned. Only the fourteen attributes listed below are carried over; any
            // other attribute keeps the new element's default.
            foreach (PatternInstanceElement col in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                newVar.Attributes["visible"] = col.Attributes["visible"];
                newVar.Attributes["datePicker"] = col.Attributes["datePicker"];
                newVar.Attributes["description"] = col.Attributes["description"];
                newVar.Attributes["readOnly"] = col.Attributes["readOnly"];

                newVar.Attributes["contextualHelpValue"] = col.Attributes["contextualHelpValue"];
                newVar.Attributes["inviteMessage"] = col.Attributes["inviteMessage"];
                newVar.Attributes["noSkip"] = col.Attributes["noSkip"];
                newVar.Attributes["format"] = col.Attributes["format"];
                newVar.Attributes["basedOn"] = col.Attributes["basedOn"];

                newVar.Attributes["themeClass"] = col.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = col.Attributes["descriptionThemeClass"];
                newVar.Attributes["name"] = col.Attributes["name"];
                newVar.Attributes["alternateText"] = col.Attributes["alternateText"];
                newVar.Attributes["tooltip"] = col.Attributes["tooltip"];

                ((BaseCollection<PatternInstanceElement>)col.Children).ForEach(ch => { newVar.Children.AddElement((PatternInstanceElement)ch.CreateClone(newVar)); });
            }

            // For example, if the old level sat at index 2 of five children, the new level is
            // appended as the fifth child and then moved to index 2.
            parent.Children.MoveElement(levelNew, index);
        }

        /// <summary>
        /// Mirror of the free-style conversion. It differs in the new level's kind and in where
        /// copied items go: the new level's first existing child rather than a newly added
        /// attributes element.
        /// </summary>
        private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement parent = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Parent;
            int index = ((PatternInstanceElement)BaseElement).Index;
            ((BaseCollection<PatternInstanceElement>)parent.Children).Remove((PatternInstanceElement)BaseElement);

            PatternInstanceElement levelNew = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
            levelNew.Attributes["name"] = ((PatternInstanceElement)BaseElement).Attributes["name"];
            levelNew.Attributes["description"] = ((PatternInstanceElement)BaseElement).Attributes["description"];

            // Takes whatever child the new grid level already has first and uses it as the target
            // for every copied attribute and variable. No extra container is created here.
            PatternInstanceElement columns = ((IEnumerable<PatternInstanceElement>)levelNew.Children).FirstOrDefault();
            ((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => { columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns)); });

            // Same rebuild as in the other direction. The fourteen named attributes are copied,
            // and every child of the old variable is cloned under the new one.
            foreach (PatternInstanceElement col in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                newVar.Attributes["visible"] = col.Attributes["visible"];
                newVar.Attributes["datePicker"] = col.Attributes["datePicker"];
                newVar.Attributes["description"] = col.Attributes["description"];
                newVar.Attributes["readOnly"] = col.Attributes["readOnly"];

                newVar.Attributes["contextualHelpValue"] = col.Attributes["contextualHelpValue"];
                newVar.Attributes["inviteMessage"] = col.Attributes["inviteMessage"];
                newVar.Attributes["noSkip"] = col.Attributes["noSkip"];
                newVar.Attributes["format"] = col.Attributes["format"];
                newVar.Attributes["basedOn"] = col.Attributes["basedOn"];

                newVar.Attributes["themeClass"] = col.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = col.Attributes["descriptionThemeClass"];
                newVar.Attributes["name"] = col.Attributes["name"];
                newVar.Attributes["alternateText"] = col.Attributes["alternateText"];
                newVar.Attributes["tooltip"] = col.Attributes["tooltip"];

                ((BaseCollection<PatternInstanceElement>)col.Children).ForEach(ch => { newVar.Children.AddElement((PatternInstanceElement)ch.CreateClone(newVar)); });
            }
            // Restores the old position, as at the end of the free-style conversion.
            parent.Children.MoveElement(levelNew, index);
        }
    }
}
