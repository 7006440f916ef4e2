/*
 * Switches a pattern instance level between a free-style layout and a grid layout from the pattern
 * editor. Exec reads the selected element's type: a "LevelFreeStyle" becomes a grid, and any other
 * type becomes a free-style level. Both directions follow the same steps. They remove the old
 * element, add a replacement carrying the old name and description, clone every nested attribute,
 * copy every nested variable through CopyVariable, and then move the replacement back to the old
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Dialogs;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Environment;
using Artech.Common.Framework.KB;
using Artech.Common.Framework.Log;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Queries;
using Artech.Genexus.Common.References;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Variables;
using Artech.Packages.Patterns.Core.Messages;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Custom.Properties.Resources;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Artech.Genexus.Common.Types.Constants;
using Artech.Genexus.Common.Objects.Procedural;
using Artech.Common.Helpers.Strings;
using GarmeLin.K2B.Common.Domains.K2BTypes;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.ValriRex.Editor
{
	class CommandChangeGridLayout : PatternEditorCommand
	{
		/// <summary>
		/// These are the attribute keys copied from each source variable to its replacement. Keys
		/// not in this list are not carried over, although child elements are still cloned in
		/// CopyVariable.
		/// </summary>
		private static readonly string[] VariableProperties =
		{
			"name",
			"basedOn",
			"description",
			"visible",
			"noSkip",
			"readOnly",
			"inviteMessage",
			"tooltip",
			"contextualHelpValue",
			"alternateText",
			"format",
			"datePicker",
			"themeClass",
			"descriptionThemeClass"
		};

		public override string Text { get { return Messages.CmdChangeGridLayout; } }

		public override System.Drawing.Image Image { get { return null; } }
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled for every selection, and Exec chooses the direction.
			status.State = CommandState.Enabled;
		}
		public override void Exec(CommandData cmdData)
		{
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
			var level = BaseElement;
			var parent = level.Parent;
			// The position is captured before removal so the replacement returns to the same slot.
			// For example, a level at index 2 is removed, the new one is added among the parent's
			// children, and MoveElement puts it back at index 2.
			var index = level.Index;

			parent.Children.Remove(level);

			var levelFreeStyle = parent.Children.AddNewElement("levelFreeStyle");
			levelFreeStyle.Attributes["name"] = level.Attributes["name"];
			levelFreeStyle.Attributes["description"] = level.Attributes["description"];

			var attributes = levelFreeStyle.Children.AddNewElement("attributes");
			// For example, a grid named "Orders" yields an attributes group named
			// "Converted_Orders_FromGrid".
			attributes.Attributes["name"] = string.Format("Converted_{0}_FromGrid", level.Attributes["name"]);

			// ".//attribute" matches descendants at any depth, so attributes from nested groups
			// all land in this single group.
			level.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			foreach (var variable in level.SelectElements(".//variable"))
			{
				var newVar = attributes.Children.AddNewElement("variable");
				CopyVariable(variable, newVar);
			}

			parent.Children.MoveElement(levelFreeStyle, index);
		}

		private void ConvertFreeStyleToGrid()
		{
			var level = BaseElement;
			var parent = level.Parent;
			var index = level.Index;

			parent.Children.Remove(level);

			var levelGrid = parent.Children.AddNewElement("levelGrid");
			levelGrid.Attributes["name"] = level.Attributes["name"];
			levelGrid.Attributes["description"] = level.Attributes["description"];

			// The first child of the new grid receives all converted attributes and variables.
			var columns = levelGrid.Children.FirstOrDefault();

			level.SelectElements(".//attribute").ForEach(att => columns.Children.AddElement(att.CreateClone(columns)));

			foreach (var variable in level.SelectElements(".//variable"))
			{
				var newVar = columns.Children.AddNewElement("variable");
				CopyVariable(variable, newVar);
			}

			parent.Children.MoveElement(levelGrid, index);
		}

		private static void CopyVariable(PatternInstanceElement source, PatternInstanceElement newVar)
		{
			foreach (var property in VariableProperties)
			{
				newVar.Attributes[property] = source.Attributes[property];
			}
			// Each child is cloned with newVar as its owner.
			source.Children.ForEach(ch => newVar.Children.AddElement(ch.CreateClone(newVar)));
		}
	}
}
