/*
 * Swaps a pattern level between its grid and free-style forms in place, with Exec choosing the
 * direction from the element's type. Each converter notes the element's parent and position and
 * detaches it. It then builds the other kind of level under the same parent and copies name and
 * description. Every descendant attribute and variable is placed under one container, and the new
 * level is moved back to the old position. The detached element is still read through BaseElement
 * while it is being copied.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdChangeGridLayout; } }

		public override Image Image { get { return null; } }

		/// <summary>
		/// The command is enabled in every state, because Exec picks the direction itself.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{  
			// Any type other than LevelFreeStyle, not only a grid, takes the grid-to-free-style
			// path.
			if (this.BaseElement.Type != "LevelFreeStyle")
				ConvertGridToFreeStyle();
			else
				ConvertFreeStyleToGrid();
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent;
			// The index is read before removal so that MoveElement can later put the new level
			// into the slot the old one held.
			int index = this.BaseElement.Index;

			parent.Children.Remove(this.BaseElement);

			// The new level is added after the old one is removed, so it is placed among the
			// remaining children until MoveElement repositions it.
			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes");
			// For a level named Orders, the container is named Converted_Orders_FromGrid.
			attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			// The .// path matches attributes at any depth, so nested attributes are flattened
			// into this one container, each cloned with the container as its parent.
			this.BaseElement.SelectElements(".//attribute").ForEach(att =>
				{
					attributes.Children.AddElement((PatternInstanceElement)att.CreateClone(attributes));
				});

			foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned: only the fourteen properties listed
				// below carry over, and then each child is cloned under the new variable.
				PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");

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

				variable.Children.ForEach(ch => 
					{  
						newVar.Children.AddElement((PatternInstanceElement)ch.CreateClone(newVar));
					});
			}
			// The level goes back to the captured index, keeping sibling order as it was.
			parent.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = (PatternInstanceElement)this.BaseElement.Parent ;
			int index = this.BaseElement.Index ;

			parent.Children.Remove(this.BaseElement);

			PatternInstanceElement levelGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

			// No container is created here; the first child that comes with the new levelGrid
			// receives the columns.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault() ;
			this.BaseElement.SelectElements(".//attribute").ForEach(att =>
			{
				columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns));
			});

			// This copies the same fourteen properties as the free-style direction, so both lists
			// must change together.
			foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");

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

				variable.Children.ForEach(ch =>
					{
						newVar.Children.AddElement((PatternInstanceElement)ch.CreateClone(newVar));
					});

			}
			// The grid is restored to the old level's position among its siblings.
			parent.Children.MoveElement(levelGrid, index);
		}
	}
}
