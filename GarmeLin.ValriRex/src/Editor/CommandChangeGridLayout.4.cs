/*
 * Converts the level element this command runs on between a grid layout and a free-style layout,
 * and puts the new element where the old one was in its parent. Exec picks the direction from the
 * element's Type. Each conversion removes BaseElement from its parent and adds a sibling of the
 * other kind with the same name and description. It then clones every descendant "attribute" and
 * rebuilds every descendant "variable" under a container, and finally moves the new element to the
 * old index. BaseElement is still read after its removal, as the source of attributes and
 * descendants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Properties = Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Editor command that swaps the layout kind of the selected level; Query leaves it enabled in
	/// every state.
	/// </summary>
	class CommandChangeGridLayout : PatternEditorCommand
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

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only this exact type string goes to the grid branch; any other type, including a
			// grid level, is converted to free style.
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
			PatternInstanceElement levelGrid = this.BaseElement.Parent;
			// Captured before removal, so the replacement can go back to the same slot; a level at
			// index 2 ends at index 2 again after MoveElement.
			int currentIndex = BaseElement.Index;
			levelGrid.Children.Remove(this.BaseElement);
			// The new level is appended at the end of the parent's children until the final move.
			PatternInstanceElement levelFreeStyle = levelGrid.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];
			PatternInstanceElement columns = levelFreeStyle.Children.AddNewElement("attributes");
			// A source level named Orders gives a container named Converted_Orders_FromGrid.
			columns.Attributes["name"] = string.Format("Converted_{0}_FromGrid", (this. BaseElement).Attributes["name"]);
			(BaseElement as PatternInstanceElement).SelectElements(".//attribute").ForEach(att =>
			{
				// CreateClone gets the container as its parent argument, so the copy belongs under
				// the new level.
				columns.Children.AddElement(att.CreateClone(columns));
			});

			// Variables are rebuilt, not cloned, so only the attributes listed below are copied;
			// their children are still cloned in full.
			foreach (PatternInstanceElement column in (BaseElement as PatternInstanceElement).SelectElements(".//variable"))
			{
				PatternInstanceElement variable = columns.Children.AddNewElement("variable");

				variable.Attributes["name"] = column.Attributes["name"];
				variable.Attributes["basedOn"] = column.Attributes["basedOn"];
				variable.Attributes["description"] = column.Attributes["description"];
				variable.Attributes["visible"] = column.Attributes["visible"];
				variable.Attributes["noSkip"] = column.Attributes["noSkip"];
				variable.Attributes["readOnly"] = column.Attributes["readOnly"];
				variable.Attributes["inviteMessage"] = column.Attributes["inviteMessage"];
				variable.Attributes["tooltip"] = column.Attributes["tooltip"];
				variable.Attributes["contextualHelpValue"] = column.Attributes["contextualHelpValue"];
				variable.Attributes["alternateText"] = column.Attributes["alternateText"];
				variable.Attributes["format"] = column.Attributes["format"];
				variable.Attributes["datePicker"] = column.Attributes["datePicker"];
				variable.Attributes["themeClass"] = column.Attributes["themeClass"];
				variable.Attributes["descriptionThemeClass"] = column.Attributes["descriptionThemeClass"];

				column.Children.ForEach(ch =>
				{
					variable.Children.AddElement(ch.CreateClone(variable));
				});
			}

			// Restores the original position among the siblings.
			levelGrid.Children.MoveElement(levelFreeStyle, currentIndex);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelGrid = this.BaseElement.Parent;
			int currentIndex = BaseElement.Index;
			levelGrid.Children.Remove(this.BaseElement);
			PatternInstanceElement levelFreeStyle = levelGrid.Children.AddNewElement("levelGrid");
			levelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];
			// No container is created here; the new grid level's first existing child receives the
			// attributes and variables, so this path depends on that child being present.
			PatternInstanceElement columns = levelFreeStyle.Children.FirstOrDefault();
			(BaseElement as PatternInstanceElement).SelectElements(".//attribute").ForEach(att =>
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});

			// Same variable rebuild as the grid-to-free-style path, copying the same fixed
			// attribute list.
			foreach (PatternInstanceElement column in (BaseElement as PatternInstanceElement).SelectElements(".//variable"))
			{
				PatternInstanceElement variable = columns.Children.AddNewElement("variable");

				variable.Attributes["name"] = column.Attributes["name"];
				variable.Attributes["basedOn"] = column.Attributes["basedOn"];
				variable.Attributes["description"] = column.Attributes["description"];
				variable.Attributes["visible"] = column.Attributes["visible"];
				variable.Attributes["noSkip"] = column.Attributes["noSkip"];
				variable.Attributes["readOnly"] = column.Attributes["readOnly"];
				variable.Attributes["inviteMessage"] = column.Attributes["inviteMessage"];
				variable.Attributes["tooltip"] = column.Attributes["tooltip"];
				variable.Attributes["contextualHelpValue"] = column.Attributes["contextualHelpValue"];
				variable.Attributes["alternateText"] = column.Attributes["alternateText"];
				variable.Attributes["format"] = column.Attributes["format"];
				variable.Attributes["datePicker"] = column.Attributes["datePicker"];
				variable.Attributes["themeClass"] = column.Attributes["themeClass"];
				variable.Attributes["descriptionThemeClass"] = column.Attributes["descriptionThemeClass"];

				column.Children.ForEach(ch =>
				{
					variable.Children.AddElement(ch.CreateClone(variable));
				});
			}

			// Puts the grid level back at the index its free-style source had.
			levelGrid.Children.MoveElement(levelFreeStyle, currentIndex);
		}
	}
}
