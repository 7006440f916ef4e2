/*
 * Editor command that switches a pattern instance element between a grid level and a free-style
 * level, keeping it in the same place. Exec chooses the direction from the selected element's
 * Type. The chosen conversion detaches the element from its parent and builds the replacement
 * under that same parent. It then copies the name and description, clones every nested attribute
 * and rebuilds every nested variable from a fixed list of properties. Last, it moves the
 * replacement into the old slot. The detached element is still read after its removal, so its
 * content is reached through BaseElement the whole time.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => Messages.CmdChangeGridLayout;

		public override Image Image => null;

		/// <summary>
		/// Devuelve el estado del comando
		/// </summary>
		/// <param name="cmdData"> contexto</param>
		/// <param name="status"> estado actual</param>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Enabled in every context: Type is not checked here, so Exec also runs for elements
			// that are neither grids nor free-style levels.
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// EJECUTA COMANDO
		/// </summary>
		/// <param name="cmdData">p_CmdData</param>
		public override void Exec(CommandData cmdData)
		{
			// Only a Type of exactly "LevelFreeStyle" becomes a grid. "Grid" and every other
			// value, including unknown ones, take the grid-to-free-style path.
			if (BaseElement.Type == "Grid")	
				ConvertGridToFreeStyle();
			else if(BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}
		private void ConvertGridToFreeStyle()
		{
			// Parent and index are saved before the removal so the replacement can be put back in
			// the same slot at the end.
			PatternInstanceElement parentOld = (PatternInstanceElement)BaseElement.Parent;
			int index = this.BaseElement.Index;
			parentOld.Children.Remove((PatternInstanceElement)this.BaseElement);
			// The new level is moved to the saved index only in the last step of this method.
			PatternInstanceElement newElement = (PatternInstanceElement)parentOld.Children.AddNewElement("levelFreeStyle");
			newElement.Attributes["name"] = ((PatternInstanceElement)this.BaseElement).Attributes["name"];
			newElement.Attributes["description"] = ((PatternInstanceElement)this.BaseElement).Attributes["description"];
			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)newElement.Children.AddNewElement("attributes");
			// A grid named Orders, for example, gives an attributes group named
			// Converted_Orders_FromGrid.
			levelFreeStyle.Attributes["name"] = string.Format("Converted_{0}_FromGrid", ((PatternInstanceElement)this.BaseElement).Attributes["name"]);
			((PatternInstanceElement)this.BaseElement).SelectElements(".//attribute").ForEach(delegate (PatternInstanceElement att)
			{
				// The .//attribute path matches attributes at any depth, so nested ones are
				// flattened into this one group. Each clone is created with levelFreeStyle as its
				// parent.
				levelFreeStyle.Children.AddElement(att.CreateClone(levelFreeStyle));
			});
			// Variables are rebuilt rather than cloned. Only the properties listed below are
			// carried over, while the variable's children are cloned as they are.
			foreach (PatternInstanceElement variable in ((PatternInstanceElement)this.BaseElement).SelectElements(".//variable"))
			{
				PatternInstanceElement newChildVar = null;
				PatternInstanceElement newVar = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				foreach (PatternInstanceElement att in variable.Children)
				{
					// Each child is cloned against newVar so the copy belongs to the new variable,
					// not the removed grid.
					newChildVar = att.CreateClone(newVar);
					newVar.Children.AddElement(newChildVar);
				}
			}
			// The old element is already gone, so index is its former slot and the new level takes
			// exactly that place among its siblings.
			parentOld.Children.MoveElement(newElement, index);
		}
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parentOld = (PatternInstanceElement)BaseElement.Parent;
			int index = this.BaseElement.Index;

			//We remove the freestyle element we are converting
			parentOld.Children.Remove((PatternInstanceElement)this.BaseElement);

			//We create the grid and columns element that we need
			PatternInstanceElement newElement = (PatternInstanceElement)parentOld.Children.AddNewElement("levelGrid");
			newElement.Attributes["name"] = ((PatternInstanceElement)this.BaseElement).Attributes["name"];
			newElement.Attributes["description"] = ((PatternInstanceElement)this.BaseElement).Attributes["description"];
			// columns is the first child of the new levelGrid. This path needs AddNewElement to
			// have created that child, because every attribute and variable is added under it.
			PatternInstanceElement columns = newElement.Children.FirstOrDefault();

			//The attributes of the free style level become grid columns
			((PatternInstanceElement)this.BaseElement).SelectElements(".//attribute").ForEach(delegate (PatternInstanceElement att)
			{
				// As in the other direction, attributes from any depth end up side by side as
				// columns.
				columns.Children.AddElement(att.CreateClone(columns));
			});

			//We check every variable inside the free style level in order to change it to match the grid style
			foreach (PatternInstanceElement variable in ((PatternInstanceElement)this.BaseElement).SelectElements(".//variable"))
			{
				PatternInstanceElement newChildVar = null;
				// The copied property list matches the one in ConvertGridToFreeStyle, so a
				// variable keeps the same properties whichever way it is converted.
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				foreach (PatternInstanceElement att in variable.Children)
				{
					// Children are cloned whole, so any property not in the list above survives
					// only if it sits in a child element.
					newChildVar = att.CreateClone(newVar);
					newVar.Children.AddElement(newChildVar);
				}
			}

			//We move the new grid to the index of the old freestyle position
			parentOld.Children.MoveElement(newElement, index);
		}
	}
}
