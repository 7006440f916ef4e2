/*
 * Swaps a pattern level node between a free-style layout and a grid layout, replacing the selected
 * element in its parent's children with a newly built node of the other kind. Exec picks the
 * direction from the element's type, and both conversions follow the same order: note the
 * element's position, remove it, add the new node, copy name and description, copy attribute and
 * variable descendants into one container node, then move the new node back to the noted position.
 * The removed element is still read as the source after it leaves the tree.
 */
namespace GarmeLin.ValriRex.Editor
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Drawing;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Packages.Patterns;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.Common.Collections;
	using Jalnora.Common.Properties;
	using GarmeLin.ValriRex.Resources;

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
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The command is enabled in every context; cmdData is not inspected.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		/// <summary>
		/// Only an element whose type is exactly "LevelFreeStyle" becomes a grid; any other type
		/// takes the grid-to-free-style path.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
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
			//Create a new FreeStyle node
			PatternInstanceElement parent = this.BaseElement.Parent;
			// The position is read before removal, because after Remove the element no longer has
			// its old place among the parent's children.
			int index = this.BaseElement.Index;
			parent.Children.Remove(this.BaseElement);
			PatternInstanceElement newElement = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			newElement.Attributes["name"] = this.BaseElement.Attributes["name"];
			newElement.Attributes["description"] = this.BaseElement.Attributes["description"];
			PatternInstanceElement attributes = (PatternInstanceElement)newElement.Children.AddNewElement("attributes");
			// The container's name is derived from the grid's name, so a grid named Orders yields
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", this.BaseElement.Attributes["name"]);

			//Attributes
			this.BaseElement.SelectElements(".//attribute").ForEach(att =>
				{
					attributes.Children.AddElement(att.CreateClone(attributes));
				});

			//Variables
			foreach (PatternInstanceElement grdVar in this.BaseElement.SelectElements(".//variable"))
			{
				// Variables are rebuilt rather than cloned: only the fourteen attributes listed
				// below carry over, while their child elements are cloned whole.
				PatternInstanceElement newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				newVar.Attributes["name"] = grdVar.Attributes["name"];
				newVar.Attributes["description"] = grdVar.Attributes["description"];
				newVar.Attributes["contextualHelpValue"] = grdVar.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"] = grdVar.Attributes["tooltip"];
				newVar.Attributes["basedOn"] = grdVar.Attributes["basedOn"];
				newVar.Attributes["noSkip"] = grdVar.Attributes["noSkip"];
				newVar.Attributes["inviteMessage"] = grdVar.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = grdVar.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = grdVar.Attributes["datePicker"];
				newVar.Attributes["format"] = grdVar.Attributes["format"];
				newVar.Attributes["themeClass"] = grdVar.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = grdVar.Attributes["descriptionThemeClass"];
				newVar.Attributes["alternateText"] = grdVar.Attributes["alternateText"];
				newVar.Attributes["visible"] = grdVar.Attributes["visible"];

				grdVar.Children.ForEach(
					ch =>
					{
						newVar.Children.AddElement(ch.CreateClone(newVar));
					});
			}
			// This restores the converted node to the slot the original held, so sibling order is
			// kept.
			parent.Children.MoveElement(newElement, index);
		}
		
		private void ConvertFreeStyleToGrid()
		{
			//Remove FreeStyle node
			PatternInstanceElement parent = this.BaseElement.Parent;
			int index = this.BaseElement.Index;
			parent.Children.Remove(this.BaseElement);

			//Create a new Grid node
			PatternInstanceElement newElement = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			newElement.Attributes["name"] = this.BaseElement.Attributes["name"];
			newElement.Attributes["description"] = this.BaseElement.Attributes["description"];
			// Attributes and variables go under the first child that the new levelGrid node
			// already has, rather than under a node created here.
			PatternInstanceElement columns = newElement.Children.FirstOrDefault();

			//Attributes
			this.BaseElement.SelectElements(".//attribute").ForEach(att =>
				{
					columns.Children.AddElement(att.CreateClone(columns));
				});

			//Variables
			foreach (PatternInstanceElement grdVar in this.BaseElement.SelectElements(".//variable"))
			{
				PatternInstanceElement newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["name"] = grdVar.Attributes["name"];
				newVar.Attributes["description"] = grdVar.Attributes["description"];
				newVar.Attributes["contextualHelpValue"] = grdVar.Attributes["contextualHelpValue"];
				newVar.Attributes["tooltip"] = grdVar.Attributes["tooltip"];
				newVar.Attributes["basedOn"] = grdVar.Attributes["basedOn"];
				newVar.Attributes["noSkip"] = grdVar.Attributes["noSkip"];
				newVar.Attributes["inviteMessage"] = grdVar.Attributes["inviteMessage"];
				newVar.Attributes["readOnly"] = grdVar.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = grdVar.Attributes["datePicker"];
				newVar.Attributes["format"] = grdVar.Attributes["format"];
				newVar.Attributes["themeClass"] = grdVar.Attributes["themeClass"];
				newVar.Attributes["descriptionThemeClass"] = grdVar.Attributes["descriptionThemeClass"];
				newVar.Attributes["alternateText"] = grdVar.Attributes["alternateText"];
				newVar.Attributes["visible"] = grdVar.Attributes["visible"];
				grdVar.Children.ForEach(
					ch =>
					{
						newVar.Children.AddElement(ch.CreateClone(newVar));
					});
			}
			// As in the other direction, the new node takes the original's former index.
			parent.Children.MoveElement(newElement, index);
		}
	}
}
