/*
 * Adds an editor command that switches a pattern instance element between a grid level and a
 * free-style level. Exec picks the direction from the current element's type. Each conversion
 * removes the current element from its parent and builds the replacement under the same parent. It
 * then copies the name and description, and gathers every descendant attribute element and every
 * descendant variable into one container of the new element. Finally it moves the replacement back
 * to the old index.
 */
using System;
using System.Linq;
using System.Drawing;

using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Services;


using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Selection;
using Artech.Architecture.Common.Collections;
using System.Collections.Generic;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	//Edit command
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdChangeGridLayout; } }
		public override System.Drawing.Image Image { get { return null; } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Enabled unconditionally, with no check of the element's type here, because Exec
			// handles both directions.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The comparison ignores case, so "levelFreeStyle" also takes the grid branch. Any
			// other type, not only a grid, goes to ConvertGridToFreeStyle.
			if (String.Equals(BaseElement.Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
			{
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}			
		}


		/// <summary>
		/// Keeps reading BaseElement after it has been removed, taking its name, description,
		/// attributes and variables to fill the replacement.
		/// </summary>
		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			// Parent and index are read before the removal below, while the element still sits in
			// the parent's list. The final MoveElement needs this index to restore the old
			// position.
			int position = BaseElement.Index;

			//remove old element
			parent.Children.Remove(BaseElement);

			//create free style
			PatternInstanceElement freestyle = parent.Children.AddNewElement("levelFreeStyle");
			freestyle.Attributes["name"] = BaseElement.Attributes["name"];
			freestyle.Attributes["description"] = BaseElement.Attributes["description"];

			//take attributes
			PatternInstanceElement gz = freestyle.Children.AddNewElement("attributes");
			// For a grid named Orders, the container is named Converted_Orders_FromGrid.
			gz.Attributes["name"] = String.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// Attributes found at any depth are cloned whole, which flattens any nesting into this
			// single container.
			BaseElement.SelectElements(".//attribute").ForEach(att => gz.Children.AddElement(att.CreateClone(gz)));


			//convert existing variables 
			foreach (PatternInstanceElement va in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned. Only the attributes listed below are
				// carried over, and then the variable's children are cloned under the new
				// variable.
				PatternInstanceElement newVar = gz.Children.AddNewElement("variable");
				newVar.Attributes["name"] = va.Attributes["name"];
				newVar.Attributes["basedOn"] = va.Attributes["basedOn"];
				newVar.Attributes["description"] = va.Attributes["description"];
				newVar.Attributes["visible"] = va.Attributes["visible"];
				newVar.Attributes["noSkip"] = va.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = va.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = va.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = va.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = va.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = va.Attributes["alternateText"];
				newVar.Attributes["format"] = va.Attributes["format"];
				newVar.Attributes["datePicker"] = va.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = va.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = va.Attributes["descriptionThemeClass"];

				va.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
			}

			//put the new element in the position of the old one
			parent.Children.MoveElement(freestyle, position);
		}
		
		/// <summary>
		/// Mirrors ConvertGridToFreeStyle: parent and index are again taken before removal, and the
		/// grid is moved back to that index at the end.
		/// </summary>
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			int position = BaseElement.Index;

			//remove old element
			parent.Children.Remove(BaseElement);

			//create grid
			PatternInstanceElement grid = parent.Children.AddNewElement("levelGrid");
			grid.Attributes["name"] = BaseElement.Attributes["name"];
			grid.Attributes["description"] = BaseElement.Attributes["description"];

			//take attributes
            PatternInstanceElement gz = grid.Children.FirstOrDefault();
			// Unlike the free-style branch, no container is created here. The attributes go into
			// the first child the new grid already has.
			BaseElement.SelectElements(".//attribute").ForEach(att => gz.Children.AddElement(att.CreateClone(gz)));

			//convert existing variables 
            foreach (PatternInstanceElement var in BaseElement.SelectElements(".//variable"))			
            {
				PatternInstanceElement newVar = gz.Children.AddNewElement("variable");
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

				// Each child is cloned with newVar as its new parent, so the rebuilt variable
				// keeps its original sub-elements.
				var.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));				
			}

			//put the new element in the position of the old one
			parent.Children.MoveElement(grid, position);
		}
	}
}
