/*
 * Swaps a transaction level between the free-style and grid layouts. Exec picks the direction from
 * the element type, and the command is always enabled. Each conversion removes the current level,
 * adds a level of the other kind with the same name and description, and copies every nested
 * attribute as a clone. Every nested variable becomes a new element carrying a fixed list of
 * properties and cloned children. Last, the new level is moved back to the old level's position.
 */
using System;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public class CommandChangeGridLayout : PatternEditorCommand
	{
		public CommandChangeGridLayout(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return Resources.Messages.CmdChangeGridLayout;
			}
		}
		
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}
		
		public override void Exec(CommandData cmdData)
		{
			// Any type other than "LevelFreeStyle" is treated as a grid and converted to free
			// style.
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
			PatternInstanceElement level = BaseElement.Parent;
			// The index is captured before removal because AddNewElement appends the new level at
			// the end, and the final MoveElement uses it to put the new level where the old one
			// was.
			int levelIndex = BaseElement.Index;

			// BaseElement is detached but still read below for its name, description, attributes
			// and variables.
			level.Children.Remove(BaseElement);

			PatternInstanceElement newLevel = level.Children.AddNewElement("levelFreeStyle");
			newLevel.Attributes["name"] = BaseElement.Attributes["name"];
			newLevel.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = newLevel.Children.AddNewElement("attributes");
			// For example, a level named "Orders" gives an attributes node named
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			
			// ".//attribute" matches at any depth, so attributes from nested containers are
			// flattened into the single new attributes node. ToList takes the matches before any
			// are added.
			BaseElement.SelectElements(".//attribute").ToList().ForEach((PatternInstanceElement att) =>
			{
				attributes.Children.AddElement(att.CreateClone(attributes));
			});

			var attVars = BaseElement.SelectElements(".//variable");
			foreach (PatternInstanceElement attVar in attVars)
			{
				// Variables are rebuilt rather than cloned, so only the properties copied below
				// carry over. Any other property keeps whatever AddNewElement gives it.
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = attVar.Attributes["name"];
				newVar.Attributes["basedOn"] = attVar.Attributes["basedOn"];
				newVar.Attributes["description"] = attVar.Attributes["description"];
				newVar.Attributes["visible"] = attVar.Attributes["visible"];
				newVar.Attributes["noSkip"] = attVar.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = attVar.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = attVar.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = attVar.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = attVar.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = attVar.Attributes["alternateText"];
				newVar.Attributes["format"] = attVar.Attributes["format"];
				newVar.Attributes["datePicker"] = attVar.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = attVar.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = attVar.Attributes["descriptionThemeClass"];

				// The variable's child elements are cloned under the new variable so their content
				// moves along with it.
				attVar.Children.ForEach((PatternInstanceElement ch) =>
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}

			// The new level is placed at the captured index, which restores the original sibling
			// order.
			level.Children.MoveElement(newLevel, levelIndex);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement level = BaseElement.Parent;
			int levelIndex = BaseElement.Index;

			level.Children.Remove(BaseElement);

			PatternInstanceElement newLevel = level.Children.AddNewElement("levelGrid");
			newLevel.Attributes["name"] = BaseElement.Attributes["name"];
			newLevel.Attributes["description"] = BaseElement.Attributes["description"];

			// The first child that the new grid level already has after AddNewElement receives all
			// copied attributes and variables.
			PatternInstanceElement columns = newLevel.Children.FirstOrDefault();

			// As in the other direction, nested attributes are flattened. Here they go straight
			// into that first child with no wrapper node added.
			BaseElement.SelectElements(".//attribute").ToList().ForEach((PatternInstanceElement att) =>
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});

			var attVars = BaseElement.SelectElements(".//variable");
			foreach (PatternInstanceElement attVar in attVars)
			{
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = attVar.Attributes["name"];
				newVar.Attributes["basedOn"] = attVar.Attributes["basedOn"];
				newVar.Attributes["description"] = attVar.Attributes["description"];
				newVar.Attributes["visible"] = attVar.Attributes["visible"];
				newVar.Attributes["noSkip"] = attVar.Attributes["noSkip"];
				newVar.Attributes["readOnly"] = attVar.Attributes["readOnly"];
				newVar.Attributes["inviteMessage"] = attVar.Attributes["inviteMessage"];
				newVar.Attributes["tooltip"] = attVar.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = attVar.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = attVar.Attributes["alternateText"];
				newVar.Attributes["format"] = attVar.Attributes["format"];
				newVar.Attributes["datePicker"] = attVar.Attributes["datePicker"];
				newVar.Attributes["themeClass"] = attVar.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = attVar.Attributes["descriptionThemeClass"];

				attVar.Children.ForEach((PatternInstanceElement ch) =>
				{
					newVar.Children.AddElement(ch.CreateClone(newVar));
				});
			}
			
			// The new grid level is moved to the index the free-style level occupied.
			level.Children.MoveElement(newLevel, levelIndex);
		}
	}
}
