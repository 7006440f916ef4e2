/*
 * Toggles a pattern element between a free-style level and a grid level by replacing it, in its
 * parent's children, with a newly built element of the other kind. Exec picks the direction from
 * the element's Type. Both conversions run the same steps in order: save the parent and index,
 * remove the original, add the new element and copy its name and description, clone every
 * descendant attribute, rebuild every descendant variable, then move the new element to the saved
 * index. The removed original is still the source for every copy.
 */
namespace GarmeLin.ValriRex.Editor
{
    using Jalnora.Common.Framework.Commands;
    using Jalnora.Packages.Patterns.Custom;
    using System.Linq;
    using GarmeLin.ValriRex.Resources;

    class CommandChangeGridLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdChangeGridLayout;
            }
        }
        public override System.Drawing.Image Image
        {
            // No icon is supplied for this command.
            get { return null; }
        }

        /// <summary>
        /// Always reports the command as enabled; neither cmdData nor the current element is
        /// inspected.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = CommandState.Enabled;
        }
        public override void Exec(CommandData cmdData)
        {
            // Only a Type of exactly "LevelFreeStyle" takes the free-style-to-grid path; every
            // other Type is converted to free style.
            if (BaseElement.Type == "LevelFreeStyle")
                ConvertFreeStyleToGrid();
            else
                ConvertGridToFreeStyle();

        }

#pragma warning disable CA1502 // Avoid excessive complexity
        private void ConvertGridToFreeStyle()
        {
            var parent = BaseElement.Parent;
            // The index is read before removal so MoveElement can return the replacement to the
            // original position, e.g. a third child stays third.
            var index = BaseElement.Index;
            parent.Children.Remove(BaseElement);
            var element = parent.Children.AddNewElement("levelFreeStyle");
            element.Attributes["name"] = BaseElement.Attributes["name"];
            element.Attributes["description"] = BaseElement.Attributes["description"];
            var attributes = element.Children.AddNewElement("attributes");
            // A source named Orders yields an attributes container named
            // Converted_Orders_FromGrid.
            attributes.Attributes["name"] = $"Converted_{BaseElement.Attributes["name"]}_FromGrid";
            // The .//attribute path matches attribute elements at any depth, so nested ones are
            // flattened into this single container, ahead of all variables.
            foreach (var att in BaseElement.SelectElements(".//attribute"))
                attributes.Children.AddElement(att.CreateClone(attributes)); //clonamos la columna
            // Variables are rebuilt rather than cloned: only the listed attributes are copied,
            // plus clones of all child elements, so any other attribute on the source variable is
            // not carried over.
            foreach (var sv in BaseElement.SelectElements(".//variable"))
            {
                var variable = attributes.Children.AddNewElement("variable");
                variable.Attributes["name"] = sv.Attributes["name"];
                variable.Attributes["basedOn"] = sv.Attributes["basedOn"];
                variable.Attributes["readOnly"] = sv.Attributes["readOnly"];
                variable.Attributes["contextualHelpValue"] = sv.Attributes["contextualHelpValue"];
                variable.Attributes["description"] = sv.Attributes["description"];
                variable.Attributes["format"] = sv.Attributes["format"];
                sv.Children.ForEach(ch => {
                    var newch = ch.CreateClone(variable);
                    variable.Children.AddElement(newch);
                });
                variable.Attributes["tooltip"] = sv.Attributes["tooltip"];
                variable.Attributes["descriptionThemeClass"] = sv.Attributes["descriptionThemeClass"];
                variable.Attributes["themeClass"] = sv.Attributes["themeClass"];
                variable.Attributes["noSkip"] = sv.Attributes["noSkip"];
                variable.Attributes["datePicker"] = sv.Attributes["datePicker"];
                variable.Attributes["inviteMessage"] = sv.Attributes["inviteMessage"];
                variable.Attributes["visible"] = sv.Attributes["visible"];
                variable.Attributes["alternateText"] = sv.Attributes["alternateText"];
            }
            // The new element was added separately, so this puts it back where the original sat.
            parent.Children.MoveElement(element, index);

        }
        private void ConvertFreeStyleToGrid()
        {
            var parent = BaseElement.Parent;
            var index = BaseElement.Index;
            parent.Children.Remove(BaseElement);
            var element = parent.Children.AddNewElement("levelGrid");
            element.Attributes["name"] = BaseElement.Attributes["name"];
            element.Attributes["description"] = BaseElement.Attributes["description"];
            // The new levelGrid element must already hold a child; the first one receives the
            // columns and variables. If there is none, columns is null, and the loops below throw
            // as soon as any attribute or variable is copied.
            var columns = element.Children.FirstOrDefault();
            foreach (var att in BaseElement.SelectElements(".//attribute"))
                columns.Children.AddElement(att.CreateClone(columns));
            // This is the same rebuild as the free-style path, but the variables land in the
            // grid's first child beside the cloned attributes.
            foreach (var sv in BaseElement.SelectElements(".//variable"))
            {
                var variable = columns.Children.AddNewElement("variable");
                variable.Attributes["name"] = sv.Attributes["name"];
                variable.Attributes["basedOn"] = sv.Attributes["basedOn"];
                variable.Attributes["readOnly"] = sv.Attributes["readOnly"];
                variable.Attributes["contextualHelpValue"] = sv.Attributes["contextualHelpValue"];
                variable.Attributes["description"] = sv.Attributes["description"];
                variable.Attributes["format"] = sv.Attributes["format"];
                sv.Children.ForEach(ch => {
                    var newch = ch.CreateClone(variable);
                    variable.Children.AddElement(newch);
                });
                variable.Attributes["tooltip"] = sv.Attributes["tooltip"];
                variable.Attributes["descriptionThemeClass"] = sv.Attributes["descriptionThemeClass"];
                variable.Attributes["themeClass"] = sv.Attributes["themeClass"];
                variable.Attributes["noSkip"] = sv.Attributes["noSkip"];
                variable.Attributes["datePicker"] = sv.Attributes["datePicker"];
                variable.Attributes["inviteMessage"] = sv.Attributes["inviteMessage"];
                variable.Attributes["visible"] = sv.Attributes["visible"];
                variable.Attributes["alternateText"] = sv.Attributes["alternateText"];
            }
            // This restores the replacement to the original element's position among its siblings.
            parent.Children.MoveElement(element, index);
        }
#pragma warning restore CA1502 // Avoid excessive complexity
    }
}
