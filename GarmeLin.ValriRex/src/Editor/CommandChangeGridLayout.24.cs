/*
 * Swaps a pattern-instance level between a grid layout and a free-style layout in place. Exec
 * checks the type of the selected element and calls one of two converters. Each converter detaches
 * the selected element, builds the other kind of level under the same parent, and copies over the
 * name, description, every descendant attribute and a rebuilt copy of every descendant variable.
 * It then moves the new level back to the old position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Editor command whose target is the inherited BaseElement; Query enables it unconditionally,
	/// so Exec can run on any selected element.
	/// </summary>
	class CommandChangeGridLayout : PatternEditorCommand
	{

		public override string Text
		{
			get { return Resources.Messages.CmdChangeGridLayout; }
		}


		public override Image Image
		{
			// No icon is supplied; the menu shows only the resource text.
			get { return null; }
		}


		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than this exact string is treated as a grid and converted to free
			// style.
			if (BaseElement.Type == "LevelFreeStyle")
				ConvertFreeStyleToGrid();
			else
				ConvertGridToFreeStyle();
		}

		private void ConvertGridToFreeStyle()
		{
			int indexPos;
			PatternInstanceElement parent;
			PatternInstanceElement levelFreeStyle;

			parent = (PatternInstanceElement)BaseElement.Parent;
			// The index is read before removal so the replacement can be put back in the same slot
			// at the end.
			indexPos = BaseElement.Index;
			parent.Children.Remove(BaseElement);

			// BaseElement is already detached, but the local reference still lets its attributes
			// and children be read below.
			levelFreeStyle = (PatternInstanceElement)parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = BaseElement.Attributes["name"];
			levelFreeStyle.Attributes["description"] = BaseElement.Attributes["description"];

			PatternInstanceElement attributes;

			attributes = (PatternInstanceElement)levelFreeStyle.Children.AddNewElement("attributes");
			// A grid named "Orders" yields a group named "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = "Converted_" + BaseElement.Attributes["name"] + "_FromGrid";

			// The .// path matches attributes at any depth, so nested ones are flattened into this
			// single group.
			BaseElement.SelectElements(@".//attribute").ForEach((att) =>
			{
				attributes.Children.AddElement(att.CreateClone(attributes));
			});

			BaseElement.SelectElements(@".//variable").ForEach((var) =>
			{
				// Variables are recreated rather than cloned; only the fourteen listed properties
				// and the cloned children carry over.
				var newVar = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
				newVar.Attributes["name"] = var.Attributes["name"];
				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				var.Children.ForEach((child) =>
				{
					newVar.Children.AddElement(child.CreateClone(newVar));
				});
			});

			// The new element was added after the existing children; for example, a level at index
			// 2 is moved from the end back to index 2.
			parent.Children.MoveElement(levelFreeStyle, indexPos);
		}

		private void ConvertFreeStyleToGrid()
		{
			int indexPos;
			PatternInstanceElement parent;
			PatternInstanceElement levelGrid;

			parent = (PatternInstanceElement)BaseElement.Parent;
			indexPos = BaseElement.Index;
			parent.Children.Remove(BaseElement);
			levelGrid = (PatternInstanceElement)parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = BaseElement.Attributes["name"];
			levelGrid.Attributes["description"] = BaseElement.Attributes["description"];
			PatternInstanceElement columns;
			// This relies on the new grid already having a child, and the first one takes every
			// copied item; if there is none, columns is null and the first copy throws.
			columns = levelGrid.Children.FirstOrDefault();
			BaseElement.SelectElements(@".//attribute").ForEach((att) =>
			{
				columns.Children.AddElement(att.CreateClone(columns));
			});
			BaseElement.SelectElements(@".//variable").ForEach((var) =>
			{
				var newVar = (PatternInstanceElement)columns.Children.AddNewElement("variable");
				newVar.Attributes["themeClass"] = var.Attributes["themeClass"];
				newVar.Attributes["readOnly"] = var.Attributes["readOnly"];
				newVar.Attributes["datePicker"] = var.Attributes["datePicker"];
				newVar.Attributes["contextualHelpValue"] = var.Attributes["contextualHelpValue"];
				newVar.Attributes["alternateText"] = var.Attributes["alternateText"];
				newVar.Attributes["name"] = var.Attributes["name"];
				newVar.Attributes["basedOn"] = var.Attributes["basedOn"];
				newVar.Attributes["visible"] = var.Attributes["visible"];
				newVar.Attributes["description"] = var.Attributes["description"];
				newVar.Attributes["descriptionThemeClass"] = var.Attributes["descriptionThemeClass"];
				newVar.Attributes["tooltip"] = var.Attributes["tooltip"];
				newVar.Attributes["format"] = var.Attributes["format"];
				newVar.Attributes["inviteMessage"] = var.Attributes["inviteMessage"];
				newVar.Attributes["noSkip"] = var.Attributes["noSkip"];
				var.Children.ForEach((child) =>
				{
					newVar.Children.AddElement(child.CreateClone(newVar));
				});
			});
			parent.Children.MoveElement(levelGrid, indexPos);
		}
	}
}
