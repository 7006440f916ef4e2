/*
 * Provides a pattern editor command that rebuilds the selected level in the other layout. Exec
 * chooses the direction from BaseElement.Type. Both conversions follow the same steps. They detach
 * BaseElement from its parent, add a new level element and copy name and description to it. They
 * then clone every descendant attribute element and rebuild every descendant variable from a fixed
 * set of its attributes plus cloned children. Finally they move the new element back to the old
 * element's position.
 */
using System.Drawing;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Switches a level between grid and free style layout
	/// </summary>
	internal class CommandChangeGridLayout:PatternEditorCommand
	{
		#region PatternEditorCommand members
		/// <summary>
		/// The menu caption comes from the localized resources.
		/// </summary>
		public override string Text { get { return Messages.CmdChangeGridLayout; } }
		/// <summary>
		/// The command has no icon.
		/// </summary>
		public override Image Image { get { return null; } }

		/// <summary>
		/// Gets the command current status.
		/// </summary>
		/// <param name="cmdData">Command arguments.</param>
		/// <param name="status">The status.</param>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command reports itself enabled whatever element is selected.
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Runs the command.
		/// </summary>
		/// <param name="cmdData">Command arguments.</param>
		public override void Exec(CommandData cmdData)
		{
			// This is an exact, case-sensitive string comparison; any other type value, grid or
			// not, takes the grid-to-free-style path.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		/// <summary>
		/// Converts the level from grid layout to a free style one.
		/// </summary>
		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement parent= BaseElement.Parent as PatternInstanceElement;
			// The index is captured before removal so that the new element can be moved to the
			// same slot afterwards, keeping sibling order unchanged.
			int idx= BaseElement.Index;
			// BaseElement stays readable after removal, and the following lines keep copying from
			// it.
			parent.Children.Remove(BaseElement);
			//
			PatternInstanceElement levelFreeStyle= parent.Children.AddNewElement("levelFreeStyle") as PatternInstanceElement;
			levelFreeStyle.Attributes["name"]= BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"]= BaseElement.Attributes["description"];
			//
			PatternInstanceElement attributes= levelFreeStyle.Children.AddNewElement("attributes") as PatternInstanceElement;
			// For a level named Orders, this gives Converted_Orders_FromGrid.
			attributes.Attributes["name"]= string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			// The search matches attribute elements at any depth. Each one is cloned with the new
			// container as its parent, which flattens them into one list in document order.
			BaseElement.SelectElements(".//attribute").ForEach(att=>{attributes.Children.AddElement(att.CreateClone(attributes));});
			//
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned. Only the fourteen attributes assigned
				// below carry over, so any other attribute on the source variable is dropped.
				PatternInstanceElement newVar= attributes.Children.AddNewElement("variable")  as PatternInstanceElement;
				newVar.Attributes["name"]= variable.Attributes["name"];
				newVar.Attributes["description"]= variable.Attributes["description"];
				newVar.Attributes["basedOn"]= variable.Attributes["basedOn"];
				newVar.Attributes["format"]= variable.Attributes["format"];
				newVar.Attributes["contextualHelpValue"]= variable.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"]= variable.Attributes["tooltip"];
				newVar.Attributes["alternateText"]= variable.Attributes["alternateText"];
				newVar.Attributes["readOnly"]= variable.Attributes["readOnly"];
				newVar.Attributes["descriptionThemeClass"]= variable.Attributes["descriptionThemeClass"];
				newVar.Attributes["noSkip"]= variable.Attributes["noSkip"];
				newVar.Attributes["datePicker"]= variable.Attributes["datePicker"];
				newVar.Attributes["themeClass"]= variable.Attributes["themeClass"];
				newVar.Attributes["inviteMessage"]= variable.Attributes["inviteMessage"];
				newVar.Attributes["visible"]= variable.Attributes["visible"];
				// The variable's child elements are deep-copied under the new variable, so nested
				// content survives the conversion.
				variable.Children.ForEach(child=>{newVar.Children.AddElement(child.CreateClone(newVar));});
			}
			//
			parent.Children.MoveElement(levelFreeStyle, idx);
		}

		/// <summary>
		/// Converts the levels from FreeStyle to Grid layout
		/// </summary>
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement parent= BaseElement.Parent as PatternInstanceElement;
			// As in the reverse conversion, the old position is saved so that the grid level can
			// be moved back into it.
			int idx= BaseElement.Index;
			parent.Children.Remove(BaseElement);
			//
			PatternInstanceElement levelGrid= parent.Children.AddNewElement("levelGrid") as PatternInstanceElement;
			levelGrid.Attributes["name"]= BaseElement.Attributes["name"];
			levelGrid.Attributes["description"]= BaseElement.Attributes["description"];
			//
			PatternInstanceElement columns= levelGrid.Children.FirstOrDefault();
			// Attributes from anywhere inside the free style level are placed directly under that
			// first child.
			BaseElement.SelectElements(".//attribute").ForEach(att=>{columns.Children.AddElement(att.CreateClone(columns));});
			//
			foreach (PatternInstanceElement variable in BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt with the same fourteen attributes as in the
				// grid-to-free-style direction, so the two lists must be kept in step.
				PatternInstanceElement newVar= columns.Children.AddNewElement("variable")  as PatternInstanceElement;
				newVar.Attributes["name"]= variable.Attributes["name"];
				newVar.Attributes["description"]= variable.Attributes["description"];
				newVar.Attributes["basedOn"]= variable.Attributes["basedOn"];
				newVar.Attributes["format"]= variable.Attributes["format"];
				newVar.Attributes["contextualHelpValue"]= variable.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"]= variable.Attributes["tooltip"];
				newVar.Attributes["alternateText"]= variable.Attributes["alternateText"];
				newVar.Attributes["readOnly"]= variable.Attributes["readOnly"];
				newVar.Attributes["descriptionThemeClass"]= variable.Attributes["descriptionThemeClass"];
				newVar.Attributes["noSkip"]= variable.Attributes["noSkip"];
				newVar.Attributes["datePicker"]= variable.Attributes["datePicker"];
				newVar.Attributes["themeClass"]= variable.Attributes["themeClass"];
				newVar.Attributes["inviteMessage"]= variable.Attributes["inviteMessage"];
				newVar.Attributes["visible"]= variable.Attributes["visible"];
				variable.Children.ForEach(child=>{newVar.Children.AddElement(child.CreateClone(newVar));});
			}
			//
			parent.Children.MoveElement(levelGrid, idx);
		}
		#endregion
	}
}
