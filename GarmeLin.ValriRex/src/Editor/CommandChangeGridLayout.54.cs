/*
 * Switches a pattern instance level between free-style and grid layout: Exec checks the selected
 * element's type and calls one of two converters. Each converter records the element's parent and
 * position, then removes the element. It appends a replacement of the other layout kind and copies
 * the name, description, attributes and variables into it. It then moves the replacement back to
 * the old position. The removed element is still read after removal and serves as the copy source
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Artech.Common.Helpers;


namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout: PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdChangeGridLayout;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Leaves the command enabled on every query without checking the element's type, so Exec
		/// alone decides which way the conversion goes.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
            status.State = CommandState.Enabled;
        }

		/// <summary>
		/// Only a type of exactly "LevelFreeStyle" is converted to a grid; any other type is
		/// treated as a grid and converted to free style.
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
			// Creates free style structure for level
			PatternInstanceElement parent = BaseElement.Parent;
			// The index is taken before removal so the replacement can return to the same slot.
			// For example, an original at index 2 of 5 children leaves 4 after removal, the new
			// level is appended at index 4, and MoveElement at the end puts it back at 2.
			int indexOriginal = BaseElement.Index;

			// Remove the original element
			parent.Children.Remove(this.BaseElement);

			// Create new layout
			PatternInstanceElement levelNew = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			// BaseElement is detached at this point but still holds its attributes, so it remains
			// the source for every copy below.
			levelNew.Attributes["name"] = BaseElement.Attributes["name"];
			levelNew.Attributes["description"] = BaseElement.Attributes["description"];

			// The ".//attribute" path gathers attribute elements at any depth, so nested ones all
			// land flat in this single group.
			PatternInstanceElement attributes = (PatternInstanceElement)levelNew.Children.AddNewElement("attributes");
			// The group's name is derived from the level's name; a grid named Orders gives
			// Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			// Copy attributes
			this.BaseElement.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Copy variables from grid to free style
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt property by property rather than cloned whole, so only
				// these fourteen listed properties carry over before the child elements are cloned
				// beneath.
				PatternInstanceElement attributeNew = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				attributeNew.Attributes["name"] = variable.Attributes["name"];
				attributeNew.Attributes["basedOn"] = variable.Attributes["basedOn"];
				attributeNew.Attributes["description"] = variable.Attributes["description"];
				attributeNew.Attributes["visible"] = variable.Attributes["visible"];
				attributeNew.Attributes["noSkip"] = variable.Attributes["noSkip"];
				attributeNew.Attributes["readOnly"] = variable.Attributes["readOnly"];
				attributeNew.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				attributeNew.Attributes["tooltip"] = variable.Attributes["tooltip"];
				attributeNew.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				attributeNew.Attributes["alternateText"] = variable.Attributes["alternateText"];
				attributeNew.Attributes["format"] = variable.Attributes["format"];
				attributeNew.Attributes["datePicker"] = variable.Attributes["datePicker"];
				attributeNew.Attributes["themeClass"] = variable.Attributes["themeClass"];
				attributeNew.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				
				// Process children too
				variable.Children.ForEach(att =>
				                          {
				                          	// Each clone is created with the new variable as its
				                          	// parent and then added to that variable's children.
				                          	attributeNew.Children.AddElement(att.CreateClone(attributeNew));
				                          });
			}
			// Cancels the append position so the converted level keeps the original's place among
			// its siblings.
			parent.Children.MoveElement(levelNew, indexOriginal);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent = BaseElement.Parent;
			int indexOriginal = BaseElement.Index;

			// Remove the original element
			parent.Children.Remove(this.BaseElement);

			// Create new layout
			PatternInstanceElement levelNew = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			levelNew.Attributes["name"] = this.BaseElement.Attributes["name"];
			levelNew.Attributes["description"] = this.BaseElement.Attributes["description"];

			// No container is created in this direction; the first child already present on the
			// new grid level receives all copied attributes and variables.
			PatternInstanceElement columns = (PatternInstanceElement)levelNew.Children.FirstOrDefault();

			// Copy attributes
			this.BaseElement.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));
            
			// Copy variables from free style to grid
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Uses the same fixed property list as the grid-to-free-style direction, so both
				// conversions carry the same variable settings.
				PatternInstanceElement columnNew = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				columnNew.Attributes["name"] = variable.Attributes["name"];
				columnNew.Attributes["basedOn"] = variable.Attributes["basedOn"];
				columnNew.Attributes["description"] = variable.Attributes["description"];
				columnNew.Attributes["visible"] = variable.Attributes["visible"];
				columnNew.Attributes["noSkip"] = variable.Attributes["noSkip"];
				columnNew.Attributes["readOnly"] = variable.Attributes["readOnly"];
				columnNew.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				columnNew.Attributes["tooltip"] = variable.Attributes["tooltip"];
				columnNew.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				columnNew.Attributes["alternateText"] = variable.Attributes["alternateText"];
				columnNew.Attributes["format"] = variable.Attributes["format"];
				columnNew.Attributes["datePicker"] = variable.Attributes["datePicker"];
				columnNew.Attributes["themeClass"] = variable.Attributes["themeClass"];
				columnNew.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				
				// Process children too
				variable.Children.ForEach(att =>
				                          {
				                          	columnNew.Children.AddElement(att.CreateClone(columnNew));
				                          });
			}
			
			// Restores the original sibling position, as in the other direction.
			parent.Children.MoveElement(levelNew, indexOriginal);
		}
	}
}
