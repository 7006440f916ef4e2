/*
 * Editor command that switches a pattern level between a free-style layout and a grid layout by
 * replacing the selected element with a newly built one. Exec picks the direction from the
 * element's type. Both converters detach the selected element, add a new level under the same
 * parent and copy its name and description. They then clone every descendant attribute element and
 * rebuild every descendant variable under a single container, and finally move the new level into
 * the old one's position.
 */
using System.Drawing;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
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
			// No icon is supplied, so the command is shown by its text alone.
			get { return null; }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Enabled unconditionally, whatever the type of the selected element.
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{					
			// Exact string comparison; every other type, including grid levels, takes the
			// grid-to-free-style path.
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

			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)BaseElement.Parent;
			// The position is saved before removal so the replacement can return to the same spot
			// among its siblings.
			int index = BaseElement.Index;
			levelFreeStyle.Children.Remove(BaseElement);
			PatternInstanceElement newLevel = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("levelFreeStyle");
			// BaseElement is detached but still referenced here, so its name and description
			// remain readable.
			newLevel.Attributes["name"] = this.BaseElement.Attributes["name"];
			newLevel.Attributes["description"] = this.BaseElement.Attributes["description"];

			PatternInstanceElement attributes = (PatternInstanceElement)newLevel.Children.AddNewElement("attributes");
			// For a level named Orders, the group is named Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// Descendant search: attribute elements at any depth under the old level are cloned
			// into this one group, flattening any nesting.
			BaseElement.SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
			{
				attributes.Children.AddElement(att.CreateClone(attributes));
			});

			foreach (PatternInstanceElement ch in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned, so only the attributes listed below
				// carry over and any other attribute is dropped; the variable's child elements are
				// cloned afterwards.
				PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");

				newVar.Attributes["name"] = ch.Attributes["name"];
				newVar.Attributes["format"] = ch.Attributes["format"];

				newVar.Attributes["datePicker"] = ch.Attributes["datePicker"];
				newVar.Attributes["descriptionThemeClass"] = ch.Attributes["descriptionThemeClass"];
				newVar.Attributes["contextualHelpValue"] = ch.Attributes["contextualHelpValue"];
				newVar.Attributes["readOnly"] = ch.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = ch.Attributes["noSkip"];
				newVar.Attributes["visible"] = ch.Attributes["visible"];
				newVar.Attributes["themeClass"] = ch.Attributes["themeClass"];
				newVar.Attributes["inviteMessage"] = ch.Attributes["inviteMessage"];
				newVar.Attributes["description"] = ch.Attributes["description"];
				newVar.Attributes["basedOn"] = ch.Attributes["basedOn"];
				newVar.Attributes["tooltip"] = ch.Attributes["tooltip"];
				newVar.Attributes["alternateText"] = ch.Attributes["alternateText"];

				ch.Children.ForEach(delegate(PatternInstanceElement att)
				{
					newVar.Children.AddElement(att.CreateClone(newVar));
				});
			}
			
			// Puts the new level at the index the old one held.
			levelFreeStyle.Children.MoveElement(newLevel, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelFreeStyle = (PatternInstanceElement)BaseElement.Parent;
			int index = BaseElement.Index;
			levelFreeStyle.Children.Remove(BaseElement);

			PatternInstanceElement newLevel = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("levelGrid");
			newLevel.Attributes["name"] = this.BaseElement.Attributes["name"];
			newLevel.Attributes["description"] = this.BaseElement.Attributes["description"];

			// The first child of the new grid level receives all copied attributes and variables.
			PatternInstanceElement columns = newLevel.Children.FirstOrDefault();
			BaseElement.SelectElements(".//attribute").ForEach(delegate(PatternInstanceElement att)
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});

			foreach (PatternInstanceElement ch in BaseElement.SelectElements(".//variable"))
			{
				// Same field-by-field rebuild as the other converter, so both lists must be kept
				// in step when a variable property is added.
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = ch.Attributes["name"];
				newVar.Attributes["format"] = ch.Attributes["format"];

				newVar.Attributes["datePicker"] = ch.Attributes["datePicker"];
				newVar.Attributes["descriptionThemeClass"] = ch.Attributes["descriptionThemeClass"];
				newVar.Attributes["contextualHelpValue"] = ch.Attributes["contextualHelpValue"];
				newVar.Attributes["readOnly"] = ch.Attributes["readOnly"];
				newVar.Attributes["noSkip"] = ch.Attributes["noSkip"];
				newVar.Attributes["visible"] = ch.Attributes["visible"];
				newVar.Attributes["themeClass"] = ch.Attributes["themeClass"];
				newVar.Attributes["inviteMessage"] = ch.Attributes["inviteMessage"];
				newVar.Attributes["description"] = ch.Attributes["description"];
				newVar.Attributes["basedOn"] = ch.Attributes["basedOn"];
				newVar.Attributes["tooltip"] = ch.Attributes["tooltip"];
				newVar.Attributes["alternateText"] = ch.Attributes["alternateText"];

				ch.Children.ForEach(delegate(PatternInstanceElement attrn)
				{
					newVar.Children.AddElement(attrn.CreateClone(newVar));
				});
			}

			levelFreeStyle.Children.MoveElement(newLevel, index);
		}
	}
}
