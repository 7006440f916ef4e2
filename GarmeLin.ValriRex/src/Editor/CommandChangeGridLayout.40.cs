/*
 * Toggles the pattern element the editor command acts on between a free-style level and a grid
 * level, rebuilding it in place under the same parent. Exec picks the direction from the element's
 * type, and each conversion follows the same order: note the element's index, detach it, create
 * the replacement, copy the name and description, copy every nested attribute and variable, then
 * move the replacement back to the saved index. The detached element is still read as the source
 * after removal, so its data stays reachable throughout the copy.
 */
namespace GarmeLin.ValriRex.Editor
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Runtime.CompilerServices;

	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using GarmeLin.ValriRex.Resources;

	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Messages.CmdChangeGridLayout; }
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return null; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled unconditionally, whatever the command data or element state.
			status.State = CommandState.Enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			// Only the exact type string "LevelFreeStyle" goes to the grid conversion; any other
			// type, including a differently cased one, is treated as a grid.
			if (BaseElement.Type == "LevelFreeStyle")
			{
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement levelGridElement = (PatternInstanceElement) BaseElement.Parent;
			// The index must be captured before Remove, because afterwards the element no longer
			// sits among the parent's children.
			int indexPosition = BaseElement.Index;
			levelGridElement.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = (PatternInstanceElement) levelGridElement.Children.AddNewElement("levelFreeStyle");

			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];

			PatternInstanceElement linkedAttribute = (PatternInstanceElement) levelFreeStyle.Children.AddNewElement("attributes");
			// For example, a grid named "Orders" yields an attributes node named
			// "Converted_Orders_FromGrid".
			linkedAttribute.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);

			// The ".//attribute" query matches attributes at any depth, so nested ones are
			// flattened into this single container as clones parented to it.
			BaseElement.SelectElements(".//attribute").ForEach(att => linkedAttribute.Children.AddElement(att.CreateClone(linkedAttribute)));

			using (var elementItems = BaseElement.SelectElements(".//variable").GetEnumerator())
			{
				PatternInstanceElement childData;

				while (elementItems.MoveNext())
				{
					PatternInstanceElement variableChild = elementItems.Current;
					// childData is declared outside the loop, but the ForEach lambda below runs
					// immediately, so it always sees the element created in this iteration.
					childData = (PatternInstanceElement) linkedAttribute.Children.AddNewElement("variable");

					// Fourteen named values are copied one by one; any value not listed here is
					// not carried over, though the variable's child elements are cloned below.
					childData.Attributes["name"] = variableChild.Attributes["name"];
					childData.Attributes["tooltip"] = variableChild.Attributes["tooltip"];
					childData.Attributes["description"] = variableChild.Attributes["description"];
					childData.Attributes["descriptionThemeClass"] = variableChild.Attributes["descriptionThemeClass"];
					childData.Attributes["readOnly"] = variableChild.Attributes["readOnly"];
					childData.Attributes["datePicker"] = variableChild.Attributes["datePicker"];
					childData.Attributes["alternateText"] = variableChild.Attributes["alternateText"];
					childData.Attributes["visible"] = variableChild.Attributes["visible"];
					childData.Attributes["themeClass"] = variableChild.Attributes["themeClass"];
					childData.Attributes["basedOn"] = variableChild.Attributes["basedOn"];
					childData.Attributes["format"] = variableChild.Attributes["format"];
					childData.Attributes["noSkip"] = variableChild.Attributes["noSkip"];
					childData.Attributes["contextualHelpValue"] = variableChild.Attributes["contextualHelpValue"];
					childData.Attributes["inviteMessage"] = variableChild.Attributes["inviteMessage"];

					variableChild.Children.ForEach(ch => childData.Children.AddElement(ch.CreateClone(childData)));
				}
			}

			// The new element is moved to the saved index so its position among its siblings
			// matches the one it replaced. For example, an element at index 2 of 4 ends up at
			// index 2 again.
			levelGridElement.Children.MoveElement(levelFreeStyle, indexPosition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelGridElement = (PatternInstanceElement) BaseElement.Parent;
			int indexPosition = BaseElement.Index;
			levelGridElement.Children.Remove(BaseElement);

			PatternInstanceElement levelFreeStyle = (PatternInstanceElement) levelGridElement.Children.AddNewElement("levelGrid");
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];

			// The copied content goes into the first child of the new grid element rather than
			// into the grid itself.
			PatternInstanceElement linkedVariable = levelFreeStyle.Children.FirstOrDefault();

			BaseElement.SelectElements(".//attribute").ForEach(att => linkedVariable.Children.AddElement(att.CreateClone(linkedVariable)));

			using (var elementItems = BaseElement.SelectElements(".//variable").GetEnumerator())
			{
				PatternInstanceElement columnData;

				while (elementItems.MoveNext())
				{
					var variableChild = elementItems.Current;
					columnData = (PatternInstanceElement) linkedVariable.Children.AddNewElement("variable");

					columnData.Attributes["name"] = variableChild.Attributes["name"];
					columnData.Attributes["tooltip"] = variableChild.Attributes["tooltip"];
					columnData.Attributes["description"] = variableChild.Attributes["description"];
					columnData.Attributes["descriptionThemeClass"] = variableChild.Attributes["descriptionThemeClass"];
					columnData.Attributes["readOnly"] = variableChild.Attributes["readOnly"];
					columnData.Attributes["datePicker"] = variableChild.Attributes["datePicker"];
					columnData.Attributes["alternateText"] = variableChild.Attributes["alternateText"];
					columnData.Attributes["visible"] = variableChild.Attributes["visible"];
					columnData.Attributes["themeClass"] = variableChild.Attributes["themeClass"];
					columnData.Attributes["basedOn"] = variableChild.Attributes["basedOn"];
					columnData.Attributes["format"] = variableChild.Attributes["format"];
					columnData.Attributes["noSkip"] = variableChild.Attributes["noSkip"];
					columnData.Attributes["contextualHelpValue"] = variableChild.Attributes["contextualHelpValue"];
					columnData.Attributes["inviteMessage"] = variableChild.Attributes["inviteMessage"];

					variableChild.Children.ForEach(ch => columnData.Children.AddElement(ch.CreateClone(columnData)));
				}
			}
			// The move restores the original sibling order, just as in the grid-to-free-style
			// conversion.
			levelGridElement.Children.MoveElement(levelFreeStyle, indexPosition);
		}
	}
}
