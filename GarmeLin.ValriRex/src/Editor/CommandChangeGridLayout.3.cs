/*
 * Toggles a selected pattern instance element between a grid level and a free-style level. Exec
 * checks the element's Type and calls one of two converters. Each converter detaches the element
 * from its parent and adds an element of the other kind to the same parent, copying name and
 * description. It then clones every nested attribute, rebuilds every nested variable into the new
 * container, and moves the replacement back to the original position. The detached element is
 * still read after removal, so its subtree is the source for every copy.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{

	public class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout; }
		}

		/// <summary>
		/// The command is enabled unconditionally, so Exec relies on BaseElement being a
		/// PatternInstanceElement that has a parent.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
            // Type is compared ignoring case; any other value is treated as
            // a grid and converted to free style.
            if (string.Equals(((PatternInstanceElement)this.BaseElement).Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
            {
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}
		}

        /// <summary>
        /// The new free-style level gets a single "attributes" child that receives every copied
        /// attribute and variable. For an old name "Orders", that child is named
        /// "Converted_Orders_FromGrid".
        /// </summary>
        private void ConvertGridToFreeStyle()
        {
            PatternInstanceElement baseElement = (PatternInstanceElement)this.BaseElement;
            PatternInstanceElement levelGrid = (PatternInstanceElement)baseElement.Parent;
            // The index is captured before Remove so the replacement can be put back into the same
            // sibling slot at the end.
            int levelGridIndex = baseElement.Index;
            levelGrid.Children.Remove(baseElement);
            // The new element is added to the same parent the old one was removed from. Its
            // position is fixed only by the MoveElement call at the end.
            PatternInstanceElement levelFreeStyle = (PatternInstanceElement)levelGrid.Children.AddNewElement("levelFreeStyle");
            levelFreeStyle.Attributes["name"] = baseElement.Attributes["name"];
            levelFreeStyle.Attributes["description"] = baseElement.Attributes["description"];
            PatternInstanceElement attributes = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes");
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", baseElement.Attributes["name"]);

            // The ".//attribute" path selects descendants at any depth, so attributes from nested
            // groups all land flat in the one container. Each clone is created with the container
            // as its parent.
            baseElement.SelectElements(".//attribute").ForEach(att =>
            {
                attributes.Children.AddElement(att.CreateClone(attributes));
            });

            // Variables are rebuilt property by property rather than cloned whole, so only the
            // properties listed below carry over. The variable's own children are then cloned
            // beneath the new variable.
            foreach (PatternInstanceElement child in baseElement.SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                newVar.Attributes["name"] = child.Attributes["name"];
                newVar.Attributes["basedOn"] = child.Attributes["basedOn"];
                newVar.Attributes["description"] = child.Attributes["description"];
                newVar.Attributes["visible"] = child.Attributes["visible"];
                newVar.Attributes["noSkip"] = child.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = child.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = child.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = child.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = child.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = child.Attributes["alternateText"];
                newVar.Attributes["format"] = child.Attributes["format"];
                newVar.Attributes["datePicker"] = child.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = child.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = child.Attributes["descriptionThemeClass"];
                child.Children.ForEach(ch => {
                    newVar.Children.AddElement(ch.CreateClone(newVar));
                });
            }

            // This restores the replacement to the old element's index; without it, sibling order
            // changes.
            levelGrid.Children.MoveElement(levelFreeStyle, levelGridIndex);
		}

		/// <summary>
		/// Mirrors ConvertGridToFreeStyle. The difference is that the copied items go into the
		/// first child of the newly created grid instead of a freshly added container.
		/// </summary>
		private void ConvertFreeStyleToGrid()
        {
            PatternInstanceElement baseElement = (PatternInstanceElement)this.BaseElement;
            PatternInstanceElement levelFreestyle = (PatternInstanceElement)baseElement.Parent;
            int levelFreeStyleIndex = baseElement.Index;
            levelFreestyle.Children.Remove(baseElement);
            PatternInstanceElement levelGrid = (PatternInstanceElement)levelFreestyle.Children.AddNewElement("levelGrid");
            levelGrid.Attributes["name"] = baseElement.Attributes["name"];
            levelGrid.Attributes["description"] = baseElement.Attributes["description"];
            // FirstOrDefault takes whatever child the new grid element starts with; no container
            // is added here.
            PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

            baseElement.SelectElements(".//attribute").ForEach(att =>
            {
                columns.Children.AddElement(att.CreateClone(columns));
            });

            foreach (PatternInstanceElement child in baseElement.SelectElements(".//variable"))
            {
                PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                newVar.Attributes["name"] = child.Attributes["name"];
                newVar.Attributes["basedOn"] = child.Attributes["basedOn"];
                newVar.Attributes["description"] = child.Attributes["description"];
                newVar.Attributes["visible"] = child.Attributes["visible"];
                newVar.Attributes["noSkip"] = child.Attributes["noSkip"];
                newVar.Attributes["readOnly"] = child.Attributes["readOnly"];
                newVar.Attributes["inviteMessage"] = child.Attributes["inviteMessage"];
                newVar.Attributes["tooltip"] = child.Attributes["tooltip"];
                newVar.Attributes["contextualHelpValue"] = child.Attributes["contextualHelpValue"];
                newVar.Attributes["alternateText"] = child.Attributes["alternateText"];
                newVar.Attributes["format"] = child.Attributes["format"];
                newVar.Attributes["datePicker"] = child.Attributes["datePicker"];
                newVar.Attributes["themeClass"] = child.Attributes["themeClass"];
                newVar.Attributes["descriptionThemeClass"] = child.Attributes["descriptionThemeClass"];
                child.Children.ForEach(ch => {
                    newVar.Children.AddElement(ch.CreateClone(newVar));
                });
            }

            // This puts the new grid where the free-style element used to be among its siblings.
            levelFreestyle.Children.MoveElement(levelGrid, levelFreeStyleIndex);
		}
    }
}
