/*
 * Switches a pattern level between a free-style layout and a grid layout by building a replacement
 * element rather than changing the element's type in place. Exec picks the direction from
 * BaseElement.Type. Each conversion notes the parent and position, detaches the element, adds the
 * new element to the same parent and copies over its name and description, its descendant
 * attribute elements and its variables. The new element is then moved back into the old position.
 * The detached BaseElement is still read after removal, so the copying relies on it keeping its
 * content.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using System.Drawing;
using System.Linq;
using System;
using System.Collections.Generic;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override Image Image
		{
			get
			{
				return null;
			}
		}

        /// <summary>
        /// The command is enabled whatever element is selected; Exec decides which way to convert.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
			status.State = CommandState.Enabled;
        }

        /// <summary>
        /// Only a type of exactly "LevelFreeStyle" (string equality is case-sensitive) is converted
        /// to a grid; any other type is converted to free style.
        /// </summary>
        public override void Exec(CommandData cmdData)
		{
			if (BaseElement.Type == "LevelFreeStyle")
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
			PatternInstanceElement equalLevel = BaseElement.Parent;
			// The index is read before removal, while the element still sits among its siblings.
			int index = BaseElement.Index;
			equalLevel.Children.Remove(BaseElement);
			PatternInstanceElement levelFreeStyle = equalLevel.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			// All copies go into a new attributes child whose name is derived from the level's
			// name; a level named Orders gives Converted_Orders_FromGrid.
			var attributes = new
			{
				attributes = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes"),
			};
			attributes.attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// The descendant search gathers attribute elements from any depth into this single
			// container, so any nesting they had in the source is flattened.
			foreach (var att in BaseElement.SelectElements(".//attribute"))
				attributes.attributes.Children.AddElement(att.CreateClone(attributes.attributes));

			foreach (var variable in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned: only the fourteen attributes listed
				// below carry over, and each child of the source variable is then cloned under the
				// new one.
				var newVar = new
				{
					newVar = (PatternInstanceElement)attributes.attributes.Children.AddNewElement("variable")
				};
				newVar.newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(ch =>
				{
					newVar.newVar.Children.AddElement(ch.CreateClone(newVar.newVar));
				});
			}
			// Puts the new element at the old element's index so converting does not change the
			// order of the parent's children.
			equalLevel.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement equalLevel = BaseElement.Parent;
			int index = BaseElement.Index;
			equalLevel.Children.Remove(BaseElement);
			PatternInstanceElement levelGrid = equalLevel.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			
			// No container is created here: the first existing child of the new grid receives
			// every copy, so the grid must already have a child or the loops below would
			// dereference null.
			var columns = new
			{
				columns = levelGrid.Children.FirstOrDefault()
			};

			foreach (var att in BaseElement.SelectElements(".//attribute"))
				columns.columns.Children.AddElement(att.CreateClone(columns.columns));

			// The same fourteen-attribute rebuild as in the other direction, but each variable is
			// added to the grid's first child.
			foreach (var variable in BaseElement.SelectElements(".//variable"))
			{
				var newVar = new
				{
					newVar = (PatternInstanceElement)columns.columns.Children.AddNewElement("variable")
				};
				newVar.newVar.Attributes["name"] = variable.Attributes["name"];
				newVar.newVar.Attributes["basedOn"] = variable.Attributes["basedOn"];
				newVar.newVar.Attributes["description"] = variable.Attributes["description"];
				newVar.newVar.Attributes["visible"] = variable.Attributes["visible"];
				newVar.newVar.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVar.newVar.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVar.newVar.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVar.newVar.Attributes["tooltip"] = variable.Attributes["tooltip"];
				newVar.newVar.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVar.newVar.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVar.newVar.Attributes["format"] = variable.Attributes["format"];
				newVar.newVar.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVar.newVar.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVar.newVar.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(ch =>
				{
					newVar.newVar.Children.AddElement(ch.CreateClone(newVar.newVar));
				});
			}
			// The original position among siblings is restored, as in the grid-to-free-style
			// direction.
			equalLevel.Children.MoveElement(levelGrid, index);
		}
	}
}
