/*
 * Switches a pattern level between a free-style layout and a grid layout by replacing the selected
 * element with a new sibling of the other kind. Exec reads the element's Type and calls one of two
 * private converters. Each converter detaches the element and appends a new levelFreeStyle or
 * levelGrid element. It copies the name and description, and clones every descendant attribute
 * into one container. It rebuilds every descendant variable, then moves the new element back to
 * the old element's position.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0017 // Simplify object initialization
#pragma warning disable IDE0090 // Use 'new(...)'
using System;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Linq;
using System.Drawing;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Acts on the editor's BaseElement, which must be a PatternInstanceElement whose Parent is
	/// also one, because every cast below depends on that.
	/// </summary>
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text => GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout;

		public override Image Image => null;

		/// <summary>
		/// Reports the command as enabled for every element and ignores cmdData, so the choice of
		/// conversion happens only in Exec.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
 		}

		/// <summary>
		/// Only the exact Type string "LevelFreeStyle" selects the free-style-to-grid path; any
		/// other type goes the grid-to-free-style way.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			if (((PatternInstanceElement)BaseElement).Type == "LevelFreeStyle")
			{
				this.ConvertFreeStyleToGrid();
			}
			else
			{
				this.ConvertGridToFreeStyle();
			}
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement attributes;
			PatternInstanceElement parent;
			PatternInstanceElement lvlFreeStyle;
			int lvlGridPos;
			// The index is read before removal so the replacement can later take the same slot
			// among its siblings.
			parent = (PatternInstanceElement)BaseElement.Parent;
			lvlGridPos = BaseElement.Index;
			// After this call, BaseElement is still held in memory, so its attributes and
			// descendants remain readable for the copies below.
			parent.Children.Remove((PatternInstanceElement)BaseElement);
			// The new element is appended at the end of the parent's children and stays there
			// until the final move.
			lvlFreeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			lvlFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];
			lvlFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			attributes = (PatternInstanceElement)lvlFreeStyle.Children.AddNewElement("attributes");
			// For a grid named Orders, this container is named Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => { PatternInstanceElement so = (PatternInstanceElement)att.CreateClone(attributes); attributes.Children.AddElement(so); });
			// The path selects variables at any depth, so nested ones end up flattened into the
			// single attributes container. Only the attributes listed here are carried over; any
			// other attribute on a variable is not copied.
			foreach (PatternInstanceElement variable in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				PatternInstanceElement newVariable;
				newVariable = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				newVariable.Attributes["name"] = variable.Attributes["name"];
				newVariable.Attributes["description"] = variable.Attributes["description"];
				newVariable.Attributes["visible"] = variable.Attributes["visible"];
				newVariable.Attributes["format"] = variable.Attributes["format"];
				newVariable.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVariable.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVariable.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVariable.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				newVariable.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVariable.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVariable.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVariable.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVariable.Attributes["basedOn"] = variable.Attributes["basedOn"];
				// Each child is cloned with the new variable as its owner and then added to it, so
				// the source subtree is left intact.
				variable.Children.ForEach(ch => { PatternInstanceElement so = (PatternInstanceElement)ch.CreateClone(newVariable); newVariable.Children.AddElement(so); });
				newVariable.Attributes["tooltip"] = variable.Attributes["tooltip"];
			}
			// Example: if the old element sat at index 2 of four siblings, removal leaves three,
			// the new one is appended at index 3, and this moves it back to 2.
			parent.Children.MoveElement(lvlFreeStyle, lvlGridPos);
		}

		/// <summary>
		/// Mirrors ConvertGridToFreeStyle, except that attributes and variables go into the new
		/// grid's first child and no container is created or named.
		/// </summary>
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement columns;
			PatternInstanceElement lvlGrid;
			PatternInstanceElement parent;
			int lvlGridPos;
			parent = (PatternInstanceElement)BaseElement.Parent;
			lvlGridPos = BaseElement.Index;
			parent.Children.Remove((PatternInstanceElement)BaseElement);
			lvlGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			lvlGrid.Attributes["name"] = this.BaseElement.Attributes["name"];
			lvlGrid.Attributes["description"] = BaseElement.Attributes["description"];
			// The copies below write into this child, so they require the freshly added levelGrid
			// to already contain one; when it has no children, this is null.
			columns = lvlGrid.Children.FirstOrDefault();
			((PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach(att => { PatternInstanceElement so = (PatternInstanceElement)att.CreateClone(columns); columns.Children.AddElement(so); });
			// Variables are rebuilt the same way as in ConvertGridToFreeStyle, with the same fixed
			// set of copied attributes.
			foreach (PatternInstanceElement variable in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				PatternInstanceElement newVariable;
				newVariable = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVariable.Attributes["name"] = variable.Attributes["name"];
				newVariable.Attributes["description"] = variable.Attributes["description"];
				newVariable.Attributes["visible"] = variable.Attributes["visible"];
				newVariable.Attributes["format"] = variable.Attributes["format"];
				newVariable.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				newVariable.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				newVariable.Attributes["themeClass"] = variable.Attributes["themeClass"];
				newVariable.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				newVariable.Attributes["alternateText"] = variable.Attributes["alternateText"];
				newVariable.Attributes["readOnly"] = variable.Attributes["readOnly"];
				newVariable.Attributes["datePicker"] = variable.Attributes["datePicker"];
				newVariable.Attributes["noSkip"] = variable.Attributes["noSkip"];
				newVariable.Attributes["basedOn"] = variable.Attributes["basedOn"];
				variable.Children.ForEach(ch => { PatternInstanceElement so = (PatternInstanceElement)ch.CreateClone(newVariable); newVariable.Children.AddElement(so); });
				newVariable.Attributes["tooltip"] = variable.Attributes["tooltip"];
			}
			// Restores the original sibling position captured before the old element was removed.
			parent.Children.MoveElement(lvlGrid, lvlGridPos);
		}
	}
}
#pragma warning restore IDE1006 // Naming Styles
#pragma warning restore IDE0090 // Use 'new(...)'
