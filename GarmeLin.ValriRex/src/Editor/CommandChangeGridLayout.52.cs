/*
 * Swaps a level in a pattern instance between free-style and grid layouts by building a
 * replacement element in place of the selected one. Exec picks the direction from BaseElement's
 * type. Each conversion runs in the same order: note the level's position, detach it from its
 * parent, add the new level, copy name and description, clone every nested attribute, rebuild
 * every nested variable, then move the new level to the saved position. The detached BaseElement
 * remains the source for all copying after its removal.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{


		public override string Text { get { return Resources.Messages.CmdChangeGridLayout; } }

		public override System.Drawing.Image Image { get { return null; } }

		/// <summary>
		/// The command is reported as enabled for any element, with no check of its type.
		/// </summary>
		public override void Query( CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec( CommandData cmdData)
		{
			// Only the exact type string LevelFreeStyle leads to the grid conversion; any other
			// type is treated as a grid and converted to free style.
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
			PatternInstanceElement levels = (PatternInstanceElement)BaseElement.Parent;
			// The index is taken before removal so that the new level can be moved into the same
			// slot at the end.
			int idx = BaseElement.Index;
			levels.Children.Remove(BaseElement);
			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)levels.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			// Free-style fields go into a named attributes group; its name is built from the old
			// level's name, so a grid named Orders yields Converted_Orders_FromGrid.
			PatternInstanceElement freeStyleAtts = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes");
			freeStyleAtts.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// .//attribute matches attribute elements at any depth under the old level, and each
			// one is cloned with the new group as its parent.
			BaseElement.SelectElements(".//attribute").ForEach(
					att =>
					{
						freeStyleAtts.Children.AddElement(att.CreateClone(freeStyleAtts));
					}
				);

			// Variables are rebuilt rather than cloned: only the fourteen properties listed below
			// are copied, then every child of the source variable is cloned under the new one. A
			// property missing from this list does not survive the conversion.
			foreach (PatternInstanceElement variable in ((System.Collections.Generic.IEnumerable<PatternInstanceElement>)BaseElement.SelectElements(".//variable")))
			{
				PatternInstanceElement newVar = (PatternInstanceElement)freeStyleAtts.Children.AddNewElement("variable");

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

				variable.Children.ForEach(
						child =>
						{
							newVar.Children.AddElement(child.CreateClone(newVar));
						}
					);
			}

			// Puts the new level back at the original level's position among its siblings.
			levels.Children.MoveElement(levelFreeStyle, idx);

		}


		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levels = (PatternInstanceElement)BaseElement.Parent;
			int idx = BaseElement.Index;
			levels.Children.Remove(BaseElement);
			PatternInstanceElement levelGrid = (PatternInstanceElement)levels.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"] ;
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];

			// Unlike the free-style path, no container is added here; the first existing child of
			// the new grid level receives the columns.
			PatternInstanceElement columns = levelGrid.Children.FirstOrDefault();

			BaseElement.SelectElements(".//attribute").ForEach(
					att =>
					{
						columns.Children.AddElement(att.CreateClone(columns));
					}
				);

			// This property list matches the one in ConvertGridToFreeStyle, so a property added to
			// one list needs adding to the other.
			foreach (PatternInstanceElement variable in ((System.Collections.Generic.IEnumerable<PatternInstanceElement>)BaseElement.SelectElements(".//variable")))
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

				variable.Children.ForEach(
						child =>
						{
							newVar.Children.AddElement(child.CreateClone(newVar));
						}
					);
			}

			// Restores the original position, as in the reverse conversion.
			levels.Children.MoveElement(levelGrid, idx);

		}

	}
}
