/*
 * Converts a pattern level between a grid layout and a free-style layout in place. Exec picks the
 * direction from the type of BaseElement. Each converter adds a replacement level under the same
 * parent and copies the level's name and description. It clones each descendant attribute element
 * and rebuilds each descendant variable element into the new level's container. It then removes
 * the original and moves the replacement to the position the original held.
 */
namespace GarmeLin.ValriRex.Editor
{
	using System.Drawing;
	using System.Linq;
	
	using Jalnora.Common.Properties;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.Packages.Patterns.Custom;
	
	internal class CommandChangeGridLayout : PatternEditorCommand
	{
		/// <summary>
		/// The menu caption comes from the Messages resource rather than a literal string.
		/// </summary>
		public override string Text
		{
			get
			{
				return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout;
			}
		}
		/// <summary>
		/// Returning null gives the command no icon.
		/// </summary>
		public override Image Image
		{
			get
			{
			return null;
			}
		}
		/// <summary>
		/// The command is reported as enabled whatever the command data or current selection.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			{
				status.State = CommandState.Enabled;
			}	
		}
		/// <summary>
		/// Only an exact, case-sensitive type of LevelFreeStyle goes to the grid conversion; any
		/// other type, grid or not, goes to the free-style conversion.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			bool isFreeStyleLayout = BaseElement.Type == "LevelFreeStyle";
			if (isFreeStyleLayout)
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
			PatternInstanceElement levelGrid = BaseElement.Parent;
			// The index is read before any child is added or removed, so the final MoveElement can
			// put the new level back where the original sat.
			int index = BaseElement.Index;
			
			// AddNewElement appends the new level to the same parent, so until MoveElement runs it
			// sits after its siblings.
			PatternInstanceElement levelCopy = levelGrid.Children.AddNewElement("levelFreeStyle");
			levelCopy.Attributes["name"] = BaseElement.Attributes["name"];
			levelCopy.Attributes["description"] = BaseElement.Attributes["description"];
			
			levelGrid.Children.Remove(BaseElement);
			
			//Creates new elements
			var attributes = levelCopy.Children.AddNewElement("attributes");
			
			//Move grid columns to attributes
			((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach((System.Action<PatternInstanceElement>)((att) =>attributes.Children.AddElement(att.CreateClone(attributes))));
			
			// Variables are rebuilt rather than cloned: a fresh variable gets the listed
			// attributes one by one plus a clone of each child, and any attribute not named here
			// is not carried over.
			foreach (var curve in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				var newVar = attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = curve.Attributes["name"];
				newVar.Attributes["format"] = curve.Attributes["format"];
				newVar.Attributes["basedOn"] = curve.Attributes["basedOn"];
				curve.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
				
				newVar.Attributes["descriptionThemeClass"] = curve.Attributes["descriptionThemeClass"];
				newVar.Attributes["themeClass"] = curve.Attributes["themeClass"];
				newVar.Attributes["readOnly"] = curve.Attributes["readOnly"];
				newVar.Attributes["alternateText"] = curve.Attributes["alternateText"];
				newVar.Attributes["noSkip"] = curve.Attributes["noSkip"];
				newVar.Attributes["visible"] = curve.Attributes["visible"];
				newVar.Attributes["datePicker"] = curve.Attributes["datePicker"];
				newVar.Attributes["description"] = curve.Attributes["description"];
				newVar.Attributes["tooltip"] = curve.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = curve.Attributes["contextualHelpValue"];
				newVar.Attributes["inviteMessage"] = curve.Attributes["inviteMessage"];
				
			}
			
			// For a level named Orders, the new container is named Converted_Orders_FromGrid.
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", BaseElement.Attributes["name"]);
			
			levelGrid.Children.MoveElement(levelCopy, index);
		}
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement levelFree = BaseElement.Parent;
			int index = BaseElement.Index;
			
			PatternInstanceElement levelCopy = levelFree.Children.AddNewElement("levelGrid");
			levelCopy.Attributes["name"] = BaseElement.Attributes["name"];
			levelCopy.Attributes["description"] = BaseElement.Attributes["description"];
			
			// The columns container is whatever child the new grid level already holds first after
			// AddNewElement; if it holds none, FirstOrDefault yields null.
			var columns = levelCopy.Children.FirstOrDefault();
			((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)BaseElement).SelectElements(".//attribute").ForEach((System.Action<PatternInstanceElement>)((att) => columns.Children.AddElement((PatternInstanceElement)att.CreateClone(columns))));

			// Each variable is rebuilt the same way as in the free-style conversion, but lands
			// under the grid columns container.
			foreach (var curve in ((PatternInstanceElement)BaseElement).SelectElements(".//variable"))
			{
				var newVar = columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = curve.Attributes["name"];
				newVar.Attributes["format"] = curve.Attributes["format"];
				newVar.Attributes["basedOn"] = curve.Attributes["basedOn"];
				curve.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
				
				newVar.Attributes["descriptionThemeClass"] = curve.Attributes["descriptionThemeClass"];
				newVar.Attributes["themeClass"] = curve.Attributes["themeClass"];
				newVar.Attributes["readOnly"] = curve.Attributes["readOnly"];
				newVar.Attributes["alternateText"] = curve.Attributes["alternateText"];
				newVar.Attributes["noSkip"] = curve.Attributes["noSkip"];
				newVar.Attributes["visible"] = curve.Attributes["visible"];
				newVar.Attributes["datePicker"] = curve.Attributes["datePicker"];
				newVar.Attributes["description"] = curve.Attributes["description"];
				newVar.Attributes["tooltip"] = curve.Attributes["tooltip"];
				newVar.Attributes["contextualHelpValue"] = curve.Attributes["contextualHelpValue"];
				newVar.Attributes["inviteMessage"] = curve.Attributes["inviteMessage"];
				
			}
			
			// The original is removed only after its descendants have been copied; the new level,
			// appended last, is then moved to the saved index.
			levelFree.Children.Remove((PatternInstanceElement)BaseElement);
			
			levelFree.Children.MoveElement(levelCopy, index);
		}
	}
	
}
