/*
 * Swaps a pattern instance level between a free-style layout and a grid layout by replacing the
 * selected element with a new sibling of the other kind at the same position. Exec picks the
 * direction from the selected element's type. Each conversion detaches the old element, creates
 * the new one and copies its name and description. It then copies the attribute and variable
 * elements found beneath the old element into a single container on the new one. The two
 * conversions share these steps and differ only in the element names and where that container
 * comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using System.Drawing;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Editor command that acts on the element held in BaseElement; it has no icon.
	/// </summary>
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text { get { return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout; } }

		public override Image Image { get { return null; } }

		/// <summary>
		/// Enabled for any selection without looking at the element type.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{

			// Exact, case-sensitive string comparison; any other type value goes to
			// ConvertGridToFreeStyle.
			if (this.BaseElement.Type == "LevelFreeStyle")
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

			PatternInstanceElement levelStructureFreeStyle = this.BaseElement.Parent;

			// Captured before removal so the replacement, which AddNewElement appends, can be
			// moved back into the same slot. For example, an element at index 1 of three siblings
			// is replaced by one added after the remaining two, then moved to index 1.
			Int32 indexOldElement = this.BaseElement.Index;

			// Removal comes first, but the old element is still referenced through BaseElement,
			// and every later step reads its attributes and descendants from there.
			levelStructureFreeStyle.Children.Remove(this.BaseElement);

			PatternInstanceElement levelFreeStyle = levelStructureFreeStyle.Children.AddNewElement("levelFreeStyle");

			levelFreeStyle.Attributes["name"] = this.BaseElement.Attributes["name"];

			levelFreeStyle.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = levelFreeStyle.Children.AddNewElement("attributes");

			// Container name built from the old level's name, e.g. "Orders" gives
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			// ".//" matches descendants at any depth, so attributes from nested groups are
			// flattened into this one container, each cloned with the container as its new parent.
			this.BaseElement.SelectElements(".//attribute").ForEach(att => { attributes.Children.AddElement((PatternInstanceElement)att.CreateClone(attributes)); });

			foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned whole: only the properties listed below
				// are copied by name, then each child is cloned under the new variable.
				PatternInstanceElement clone = attributes.Children.AddNewElement("variable");
				clone.Attributes["name"] = variable.Attributes["name"];
				clone.Attributes["basedOn"] = variable.Attributes["basedOn"];
				clone.Attributes["description"] = variable.Attributes["description"];
				clone.Attributes["visible"] = variable.Attributes["visible"];
				clone.Attributes["noSkip"] = variable.Attributes["noSkip"];
				clone.Attributes["readOnly"] = variable.Attributes["readOnly"];
				clone.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				clone.Attributes["tooltip"] = variable.Attributes["tooltip"];
				clone.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				clone.Attributes["alternateText"] = variable.Attributes["alternateText"];
				clone.Attributes["format"] = variable.Attributes["format"];
				clone.Attributes["datePicker"] = variable.Attributes["datePicker"];
				clone.Attributes["themeClass"] = variable.Attributes["themeClass"];
				clone.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(ch => { clone.Children.AddElement((PatternInstanceElement)ch.CreateClone(clone)); });
			}

			// Puts the new level where the removed one was.
			levelStructureFreeStyle.Children.MoveElement(levelFreeStyle, indexOldElement);

		}

		private void ConvertFreeStyleToGrid()
		{

			PatternInstanceElement levelStructureGrid = this.BaseElement.Parent;

			Int32 indexOldElement = this.BaseElement.Index;

			levelStructureGrid.Children.Remove(this.BaseElement);

			PatternInstanceElement levelGrid = levelStructureGrid.Children.AddNewElement("levelGrid");

			levelGrid.Attributes["name"] = this.BaseElement.Attributes["name"];

			levelGrid.Attributes["description"] = this.BaseElement.Attributes["description"];

			// The container is the first existing child of the new grid level rather than an
			// element added here; attributes and variables are placed under it.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

			this.BaseElement.SelectElements(".//attribute").ForEach(att => { columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns)); });

			// Same property-by-property rebuild as in ConvertGridToFreeStyle.
			foreach (PatternInstanceElement variable in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement clone = columns.Children.AddNewElement("variable");
				clone.Attributes["name"] = variable.Attributes["name"];
				clone.Attributes["basedOn"] = variable.Attributes["basedOn"];
				clone.Attributes["description"] = variable.Attributes["description"];
				clone.Attributes["visible"] = variable.Attributes["visible"];
				clone.Attributes["noSkip"] = variable.Attributes["noSkip"];
				clone.Attributes["readOnly"] = variable.Attributes["readOnly"];
				clone.Attributes["inviteMessage"] = variable.Attributes["inviteMessage"];
				clone.Attributes["tooltip"] = variable.Attributes["tooltip"];
				clone.Attributes["contextualHelpValue"] = variable.Attributes["contextualHelpValue"];
				clone.Attributes["alternateText"] = variable.Attributes["alternateText"];
				clone.Attributes["format"] = variable.Attributes["format"];
				clone.Attributes["datePicker"] = variable.Attributes["datePicker"];
				clone.Attributes["themeClass"] = variable.Attributes["themeClass"];
				clone.Attributes["descriptionThemeClass"] = variable.Attributes["descriptionThemeClass"];
				variable.Children.ForEach(ch => { clone.Children.AddElement((PatternInstanceElement)ch.CreateClone(clone)); });
			}

			// Moves the grid level back to the removed element's original index.
			levelStructureGrid.Children.MoveElement(levelGrid, indexOldElement);

		}

	}
}
