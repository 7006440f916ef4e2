/*
 * Swaps the selected pattern element between a free-style level and a grid level, keeping its
 * place under the same parent. Exec picks the direction from the element's Type string. Both
 * conversions follow the same steps. They save the parent and index, remove the original, and
 * append a new element with the same name and description. Next they clone every descendant
 * attribute and rebuild every descendant variable inside one container, then move the new element
 * back to the saved index. The removed element is still used as the source for all copying after
 * it leaves the parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.UI;
using GarmeLin.ValriRex.Common;

namespace GarmeLin.ValriRex.Editor
{
    /// <summary>
    /// Command to allow changing the form layout
    /// </summary>
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
        /// <summary>
        /// The command label comes from the localized message resources.
        /// </summary>
        public override string Text
        {
            /// <summary>
            /// Get the command text 
            /// </summary>
            get
            {
                return ValriRex.Resources.Messages.CmdChangeGridLayout;
            }
        }
        /// <summary>
        /// No images used
        /// </summary>
        public override Image Image { get { return null; } }

        /// <summary>
        /// Query method to know if disabled or not
        /// </summary>
        /// <param name="cmdData"></param>
        /// <param name="status"></param>
		public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The command is always enabled, whatever cmdData holds.
            status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="cmdData"></param>
		public override void Exec(CommandData cmdData)
        {
			// The comparison is an exact string match. Any other Type, including a grid, takes the
			// free-style path.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
        }

        /// <summary>
        /// Convert a Grid layout to a Free Style
        /// </summary>
        private void ConvertGridToFreeStyle()
        {
            // Parent and index are read before removal, while they still describe where the
            // element sits.
            var parent = this.BaseElement.Parent;
            int freeStyleIndex = this.BaseElement.Index;

            // The new element is appended at the end and later moved to the saved index. For
            // example, an element at index 2 of 5 children is removed, leaving 4. The replacement
            // is added at index 4, then moved back to 2.
            parent.Children.Remove(this.BaseElement);

            var newFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
            newFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
            newFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

            // This container receives all copied content. An original named "Orders" gives a
            // container named "Converted_Orders_FromGrid".
            var attributesChildren = newFreeStyle.Children.AddNewElement("attributes");
            attributesChildren.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

            // Move all the attributes to the new location
            this.BaseElement.SelectElements(".//attribute").ForEach(delegate (PatternInstanceElement att)
            {
                // ".//attribute" matches descendants at any depth, so attributes from nested
                // groups are flattened into this single container. Each clone is created with the
                // container as its parent.
                attributesChildren.Children.AddElement(att.CreateClone(attributesChildren));
            });

            // copy all the variables inside the level of attributes
            foreach (var variable in this.BaseElement.SelectElements(".//variable"))
            {
                // Variables are rebuilt rather than cloned. Only the fourteen attributes listed
                // below are copied, and any other attribute keeps the new element's default. All
                // variables land after all attributes, whatever their original interleaving.
                var newVar = attributesChildren.Children.AddNewElement("variable");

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

                // The variable's child elements are cloned whole under the new variable.
                variable.Children.ForEach(delegate (PatternInstanceElement child)
                {
                    newVar.Children.AddElement(child.CreateClone(newVar));
                });
            }

            // place the levelFreeStyle where the original element was
            parent.Children.MoveElement(newFreeStyle, freeStyleIndex);
        }

        /// <summary>
        /// Convert a Free Style to a Grid layout
        /// </summary>
        private void ConvertFreeStyleToGrid()
        {
            var parent = this.BaseElement.Parent;
            int freeStyleIndex = this.BaseElement.Index;

            parent.Children.Remove(this.BaseElement);

            // Only name and description are copied onto the new grid itself. Its remaining
            // settings are whatever AddNewElement gives a new "levelGrid".
            var newGrid = parent.Children.AddNewElement("levelGrid");

            newGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
            newGrid.Attributes["description"] = this.BaseElement.Attributes["description"];
            // aux is the first child the new grid has right after creation. Every attribute and
            // variable is placed under it.
            var aux = newGrid.Children.FirstOrDefault();

            // Move all the attributes to the new location
            this.BaseElement.SelectElements(".//attribute").ForEach(delegate (PatternInstanceElement att)
            {
                // The same depth-independent ".//attribute" match as the grid-to-free-style path
                // applies here, so nested attributes end up as direct children of aux.
                aux.Children.AddElement(att.CreateClone(aux));
            });

            // copy all the variables inside the columns of the grid
            foreach (var variable in this.BaseElement.SelectElements(".//variable"))
            {
                // The same fourteen attributes are copied field by field. As before, variables
                // follow all attributes in aux.
                var newVar = aux.Children.AddNewElement("variable");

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

                variable.Children.ForEach(delegate (PatternInstanceElement cha)
                {
                    // Children are cloned with the new variable as their parent, so they belong to
                    // the rebuilt tree, not the removed one.
                    newVar.Children.AddElement(cha.CreateClone(newVar));
                });
            }

            // place the grid where the original element was
            parent.Children.MoveElement(newGrid, freeStyleIndex);
        }
    }
}
