/*
 * Switches a pattern instance element between a free-style level and a grid level by swapping it,
 * within its parent's children, for a new element of the other kind at the same position. Exec
 * picks the direction from the element's type. Each conversion first removes the original, then
 * creates the replacement and copies over its name and description. It then clones every nested
 * attribute element and rebuilds every nested variable from a fixed set of properties plus clones
 * of its children. The removed original is still read throughout, through BaseElement, after it
 * leaves its parent.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout; }
		}
		public override System.Drawing.Image Image
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The command is enabled in every case; cmdData is not inspected.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Dispatches on the type string "LevelFreeStyle", compared without regard to case; any
		/// other type is treated as a grid and converted to free style.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			if (string.Equals(this.BaseElement.Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
			{
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}
		}


		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
			// The position is captured before removal so the replacement can be put back there at
			// the end. For example, a grid at index 2 is replaced by a free style that is appended
			// last and then moved to index 2.
			int index = this.BaseElement.Index;

            //BORRAR EL GRID QUEDO REEMPLAZADO POR EL FREE STYLE
            parent.Children.Remove(this.BaseElement);

			// The new element is appended at the end of the parent's children. Its name and
			// description below come from the detached original.
			PatternInstanceElement freeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
            
            freeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			freeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

            // Everything copied is grouped under a single "attributes" child whose name is derived
            // from the grid's. For example, a grid named "Orders" gives
            // "Converted_Orders_FromGrid".
            PatternInstanceElement attributes = (PatternInstanceElement)freeStyle.Children.AddNewElement("attributes");
            attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);
            
            //COPIAR ATTRIBUTES DE GRID A FREESTYLE
            ((PatternInstanceElement)this.BaseElement).SelectElements(".//attribute").ForEach(att =>
            {
                // ".//attribute" matches at any depth, so attributes nested anywhere in the grid
                // end up side by side in one flat list. Each clone is created with the new
                // container as its parent.
                attributes.Children.AddElement((PatternInstanceElement)att.CreateClone(attributes));
            });

            //AGREGAR LAS VARIABLES EN FREESTYLE
            foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
            {
                
                // Variables are rebuilt rather than cloned, so only the properties copied below
                // carry over. Any other property keeps whatever value the new element starts with.
                PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
                
                newVar.Attributes["name"] = variable.Attributes["name"];
                newVar.Attributes["description"] = variable.Attributes["description"];
                newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
                newVar.Attributes["visible"] = variable.Attributes["visible"];
                newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
                newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
                newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
                
                newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
                newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                newVar.Attributes["format"] = variable.Attributes["format"];
                newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
                newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
                newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];

                // The variable's children are cloned whole, with newVar as the parent of each
                // clone.
                variable.Children.ForEach(child =>
                {
                    newVar.Children.AddElement((PatternInstanceElement)child.CreateClone(newVar));
                });
            }
            // This moves the replacement from the end of the list to the captured index, restoring
            // the original order of the siblings.
            parent.Children.MoveElement(freeStyle, index);
        }

        private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
			int index = this.BaseElement.Index;

            //ELIMINAR FREESTYLE
            parent.Children.Remove(this.BaseElement);

			// The replacement grid is appended last and repositioned at the end, as in the
			// opposite conversion.
			PatternInstanceElement grid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
            
			grid.Attributes["name"] = this.BaseElement.Attributes["name"];
			grid.Attributes["description"] = this.BaseElement.Attributes["description"];

            //COPIAR ATTRIBUTES COMO COLUMNAS DEL GRID
            PatternInstanceElement columns = (PatternInstanceElement)grid.Children.FirstOrDefault();
            ((PatternInstanceElement)this.BaseElement).SelectElements(".//attribute").ForEach(att =>
            {
                // The copies go into the first child the new grid already has right after
                // AddNewElement, taken through FirstOrDefault, rather than into a child created
                // here.
                columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns));
            });
            
            foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
            {
                // Variables are added after all attributes, so the result lists every attribute
                // first and then every variable. For example, attribute A, variable V and
                // attribute B become A, B, V.
                PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
                
                newVar.Attributes["name"] = variable.Attributes["name"];
                newVar.Attributes["description"] = variable.Attributes["description"];
                newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
                newVar.Attributes["visible"] = variable.Attributes["visible"];
                newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
                newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
                newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];

                newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
                newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
                newVar.Attributes["format"] = variable.Attributes["format"];
                newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
                newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
                newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
                newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];

                // Child elements such as nested settings of the variable are cloned under the
                // rebuilt variable.
                variable.Children.ForEach(child =>
                {
                    newVar.Children.AddElement((PatternInstanceElement)child.CreateClone(newVar));
                });
            }
            // The grid takes the free style's former place among its siblings.
            parent.Children.MoveElement(grid, index);
        }
    }
}
