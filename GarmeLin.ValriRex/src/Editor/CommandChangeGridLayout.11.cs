using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Framework.Clone;
using Artech.Common.Messages;

using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Collections;

using Artech.Packages.Patterns.WorkWith.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

using K2B.Core.UI.Awareness;

using GarmeLin.WorkWithDevices.Model;
using Artech.Packages.Patterns.WorkWith;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Editor command that swaps the selected level between free-style and grid layout, replacing
	/// the element in place under the same parent.
	/// </summary>
	class CommandChangeGridLayout : PatternEditorCommand
	{
		 public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout; }
		}

		public override System.Drawing.Image Image
		{
			get { return null; }
		}

        #region Command State
        /// <summary>
        /// Query command status. The command is always enabled.
        /// </summary>
        /// <param name="cmdData">PatternEditorCommandData</param>
        /// <param name="status">Availability status of the command.</param>
        public override void Query(CommandData cmdData, CommandStatus status)
        {            
            status.State = CommandState.Enabled;
        }
        #endregion

        /// <summary>
        /// Execute command. It switches the level between free style and grid layout.
        /// </summary>
        /// <param name="cmdData">PatternEditorCommandData</param>
        public override void Exec(CommandData cmdData)
        {
			// Convert FreeStyle to Grid
			if ((((PatternInstanceElement)BaseElement).Type == "LevelFreeStyle"))
			{  
				// The type test is exact and case-sensitive, so any type other than
				// "LevelFreeStyle", including a grid level, takes the grid-to-free-style branch.
				ConvertFreeStyleToGrid();
			}
			else // Convert Grid to FreeStyle
			{
				ConvertGridToFreeStyle();
			}
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parentElement = (PatternInstanceElement)BaseElement.Parent;
			// The index is read before removal; after removal it no longer identifies the
			// element's slot.
			int oldIndex = BaseElement.Index;

			// Remove the current level, a new one takes its place
			((BaseCollection<PatternInstanceElement>)parentElement.Children).Remove((PatternInstanceElement)BaseElement);

			// Create a new FreeStyle level
			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)parentElement.Children.AddNewElement("levelFreeStyle");
			// BaseElement is read here after it has been removed from the parent, so its
			// attributes and children must stay readable while it is detached.
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			// Create the attributes node and copy the level attributes into it
			PatternInstanceElement attributes = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes");
			// For a level named "Orders" this gives "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement((PatternInstanceElement)att.CreateClone(attributes)));

			// Copy each variable into the attributes node
			foreach (PatternInstanceElement f in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt property by property instead of cloned, so only the listed
				// properties carry over; any other variable property takes the new node's default.
				PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = f.Attributes["name"];
				newVar.Attributes["description"] = f.Attributes["description"];
				newVar.Attributes["descriptionThemeClass"] = f.Attributes["descriptionThemeClass"];
				newVar.Attributes["format"] = f.Attributes["format"];
				newVar.Attributes["visible"] = f.Attributes["visible"];

				// The same set of properties is copied in ConvertFreeStyleToGrid; keep both lists
				// in step so a round trip keeps the same values.
				newVar.Attributes["contextualHelpValue"] = f.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = f.Attributes["alternateText"];
				newVar.Attributes["tooltip"] = f.Attributes["tooltip"];
				newVar.Attributes["noSkip"] = f.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = f.Attributes["readOnly"];

				newVar.Attributes["basedOn"] = f.Attributes["basedOn"];
				newVar.Attributes["datePicker"] = f.Attributes["datePicker"];
				newVar.Attributes["inviteMessage"] = f.Attributes["inviteMessage"];
				newVar.Attributes["themeClass"] = f.Attributes["themeClass"];

				// Copy the child nodes of the variable
				((BaseCollection<PatternInstanceElement>)f.Children).ForEach(ch => newVar.Children.AddElement((PatternInstanceElement)ch.CreateClone(newVar)));
			}

			// Move to the original position
			parentElement.Children.MoveElement(levelFreeStyle, oldIndex);
		}

		/// <summary>
		/// Mirror of ConvertGridToFreeStyle, except that attributes and variables go into the
		/// columns node the new grid level already holds, not into a node created here.
		/// </summary>
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parentElement = (PatternInstanceElement)BaseElement.Parent;
			// The index is read before removal; after removal it no longer identifies the
			// element's slot.
			int oldIndex = BaseElement.Index;

			// Remove the current level, a new one takes its place
			((BaseCollection<PatternInstanceElement>)parentElement.Children).Remove((PatternInstanceElement)BaseElement);

			// Create a new grid level
			PatternInstanceElement levelGrid = (PatternInstanceElement)parentElement.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// Relies on AddNewElement("levelGrid") having created a child node; if it has none,
			// columns is null and the copy steps below throw.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

			// Copy the level attributes into the columns node
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns)));

			// Copy each variable into the columns node
			foreach (PatternInstanceElement att in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt property by property instead of cloned, so only the listed
				// properties carry over; any other variable property takes the new node's default.
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = att.Attributes["name"];
				newVar.Attributes["description"] = att.Attributes["description"];
				newVar.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];				
				newVar.Attributes["format"] = att.Attributes["format"];
				newVar.Attributes["visible"] = att.Attributes["visible"];

				newVar.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = att.Attributes["alternateText"];
				newVar.Attributes["tooltip"] = att.Attributes["tooltip"];
				newVar.Attributes["noSkip"] = att.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = att.Attributes["readOnly"];

				newVar.Attributes["basedOn"] = att.Attributes["basedOn"];
				newVar.Attributes["datePicker"] = att.Attributes["datePicker"];
				newVar.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
				newVar.Attributes["themeClass"] = att.Attributes["themeClass"];
				
				// Copy the child nodes of the variable
				foreach (PatternInstanceElement att2 in att.Children)
				{
					// Each child is cloned with the new variable as its parent, so the source
					// level's nodes are never reattached.
					newVar.Children.AddElement((PatternInstanceElement)att2.CreateClone(newVar));
				}
			}

			// Move to the original position
			parentElement.Children.MoveElement(levelGrid, oldIndex);
		}
	}
}
