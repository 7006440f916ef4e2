/*
 * An editor command that switches a pattern instance level between a grid layout and a free-style
 * layout. Exec reads the selected element's Type to pick the direction. Each conversion removes
 * the selected element from its parent and adds a new sibling with the same name and description.
 * It then clones every nested attribute and rebuilds every nested variable inside one container,
 * and moves the new sibling back to the old position.
 */
using System.Drawing;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdChangeGridLayout; }
		}

		public override Image Image
		{
			get { return null; }
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Every call sets the state to Hidden, whatever the command data, so the command is
			// not offered.
			status.State = CommandState.Hidden;
		}

		public override void Exec(CommandData cmdData)
		{
			// Only a Type of exactly "LevelFreeStyle" converts to a grid; any other type converts
			// to free style.
			if (((PatternInstanceElement) BaseElement).Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement levelElement = (PatternInstanceElement)BaseElement.Parent;
			// The position is captured before removal so that the replacement can later be moved
			// into the same slot.
			int index = BaseElement.Index;
			// After removal, BaseElement is still read as the source for the name, description,
			// attributes and variables below.
			levelElement.Children.Remove((PatternInstanceElement)BaseElement);

			PatternInstanceElement freestyleElement = levelElement.Children.AddNewElement("levelFreeStyle");
			freestyleElement.Attributes["name"] = BaseElement.Attributes["name"];
			freestyleElement.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes = freestyleElement.Children.AddNewElement("attributes");
			// For example, a grid named "Orders" gives an attributes container named
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// The ".//attribute" path matches attribute elements at any depth, so nested ones all
			// land flat in the single container, each cloned with that container as its parent.
			BaseElement.SelectElements(".//attribute").ForEach(
							att =>
							{
								attributes.Children.AddElement(att.CreateClone(attributes));
							});

			// Variables are rebuilt rather than cloned: only the properties listed below are
			// copied, then their children are cloned under the new variable.
			foreach (var att in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = attributes.Children.AddNewElement("variable");

				newVar.Attributes["name"] = att.Attributes["name"];
				newVar.Attributes["basedOn"] = att.Attributes["basedOn"];
				newVar.Attributes["description"] = att.Attributes["description"];
				newVar.Attributes["tooltip"] = att.Attributes["tooltip"];
				newVar.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
				newVar.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
				newVar.Attributes["noSkip"] = att.Attributes["noSkip"];
				newVar.Attributes["format"] = att.Attributes["format"];
				newVar.Attributes["visible"] = att.Attributes["visible"];
				newVar.Attributes["readOnly"] = att.Attributes["readOnly"];
				newVar.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
				newVar.Attributes["themeClass"] = att.Attributes["themeClass"];
				newVar.Attributes["datePicker"] = att.Attributes["datePicker"];
				newVar.Attributes["alternateText"] = att.Attributes["alternateText"];

				att.Children.ForEach(
								chld =>
								{
									newVar.Children.AddElement(chld.CreateClone(newVar));
								});
			}

			// This places the free-style element where the removed grid element was.
			levelElement.Children.MoveElement(freestyleElement, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelElement = (PatternInstanceElement)BaseElement.Parent;
			int index = BaseElement.Index;
			levelElement.Children.Remove((PatternInstanceElement)BaseElement);

			PatternInstanceElement level = levelElement.Children.AddNewElement("levelGrid");
			level.Attributes["name"] = BaseElement.Attributes["name"];
			level.Attributes["description"] = BaseElement.Attributes["description"];

			// The first child of the new levelGrid takes the columns; if the new element has no
			// children, this is null and the Add calls below throw.
			PatternInstanceElement columns = level.Children.FirstOrDefault();

			BaseElement.SelectElements(".//attribute").ForEach(
					att =>
					{
						columns.Children.AddElement(att.CreateClone(columns));
					});

			foreach (var att in BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = columns.Children.AddNewElement("variable");

				newVar.Attributes["name"] = att.Attributes["name"];
				newVar.Attributes["basedOn"] = att.Attributes["basedOn"];
				newVar.Attributes["description"] = att.Attributes["description"];
				newVar.Attributes["tooltip"] = att.Attributes["tooltip"];
				newVar.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
				newVar.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
				newVar.Attributes["noSkip"] = att.Attributes["noSkip"];
				newVar.Attributes["format"] = att.Attributes["format"];
				newVar.Attributes["visible"] = att.Attributes["visible"];
				newVar.Attributes["readOnly"] = att.Attributes["readOnly"];
				newVar.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
				newVar.Attributes["themeClass"] = att.Attributes["themeClass"];
				newVar.Attributes["datePicker"] = att.Attributes["datePicker"];
				newVar.Attributes["alternateText"] = att.Attributes["alternateText"];

				att.Children.ForEach(
					chld =>
					 {
						 newVar.Children.AddElement(chld.CreateClone(newVar));
					 });
			}

			// This puts the grid level back at the removed free-style element's position.
			levelElement.Children.MoveElement(level, index);
		}
	}
}
