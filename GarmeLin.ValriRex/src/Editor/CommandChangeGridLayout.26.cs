using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Packages.Patterns;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandChangeGridLayout:PatternEditorCommand
	{ 
        public override string Text 
		{ 
			get 
			{
				return GarmeLin.ValriRex.Resources.Messages.CmdChangeGridLayout; 
			} 
		} 

		public override System.Drawing.Image Image 
		{ 
			get 
			{ 
				return null; 
			} 
		} 


		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			status.State = CommandState.Enabled;
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The test is case-insensitive against "LevelFreeStyle", so it also matches the new level
			// created with type "levelFreeStyle"; any other type is
			// treated as a grid and converted to free style.
			if (String.Equals(((PatternInstanceElement)this.BaseElement).Type, "LevelFreeStyle", StringComparison.OrdinalIgnoreCase))
			{
				ConvertFreeStyleToGrid();
			}
			else
			{
				ConvertGridToFreeStyle();
			}
		}

		/// <summary>
		/// Convierte la grilla en un nivel FreeStyle. Agrega en la misma posicion un nivel FreeStyle con el mismo nombre
		/// y descripcion, con un elemento "attributes" llamado Converted_(nombre)_FromGrid que contiene los atributos y
		/// variables de la grilla, y elimina la grilla en cuestion.
		/// </summary>
		private void ConvertGridToFreeStyle()
		{
			PatternInstanceElement level = (PatternInstanceElement)BaseElement;

			PatternInstanceElement level_parent = (PatternInstanceElement)level.Parent;
			// The index must be read before Remove, because after removal the level no longer has
			// a position in the parent; it is used at the end to put the new level back in the
			// same slot.
			int level_order = level.Index;
			level_parent.Children.Remove(level);

			// The new level is appended at the end of the parent's children and only later moved
			// to the saved index; until then the parent's order differs from the original.
			PatternInstanceElement new_level = (PatternInstanceElement)level_parent.Children.AddNewElement("levelFreeStyle");
			new_level.Attributes["name"] = level.Attributes["name"];
			new_level.Attributes["description"] = level.Attributes["description"];

			PatternInstanceElement attributes = (PatternInstanceElement)new_level.Children.AddNewElement("attributes");
			attributes.Attributes["name"] = String.Format("Converted_{0}_FromGrid", level.Attributes["name"]);

			// The ".//" search collects attributes at any depth in the grid, so nested attributes
			// end up flattened into the single "attributes" element; each is cloned with the new
			// parent.
			level.SelectElements(".//attribute").ForEach(att => attributes.Children.AddElement(att.CreateClone(attributes)));

			// Variables are rebuilt rather than cloned, so only the listed settings and the cloned
			// children carry over; a setting not in this list is lost on conversion.
			foreach (PatternInstanceElement att in level.SelectElements(".//variable"))
			{
				PatternInstanceElement new_att = (PatternInstanceElement)attributes.Children.AddNewElement("variable");
				new_att.Attributes["name"] = att.Attributes["name"];
				new_att.Attributes["basedOn"] = att.Attributes["basedOn"];
				new_att.Attributes["description"] = att.Attributes["description"];
				new_att.Attributes["visible"] = att.Attributes["visible"];
				new_att.Attributes["noSkip"] = att.Attributes["noSkip"];
				new_att.Attributes["readOnly"] = att.Attributes["readOnly"];
				new_att.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
				new_att.Attributes["tooltip"] = att.Attributes["tooltip"];
				new_att.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
				new_att.Attributes["alternateText"] = att.Attributes["alternateText"];
				new_att.Attributes["format"] = att.Attributes["format"];
				new_att.Attributes["datePicker"] = att.Attributes["datePicker"];
				new_att.Attributes["themeClass"] = att.Attributes["themeClass"];
				new_att.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
				att.Children.ForEach(child => new_att.Children.AddElement(child.CreateClone(new_att)));
			}

			level_parent.Children.MoveElement(new_level, level_order);
		}

		/// <summary>
		/// Esta función convierte FreeStyle a Grilla. Agrega en la misma posicion una grilla con el mismo nombre y
		/// descripcion, copia los atributos y variables del FreeStyle como columnas y elimina el FreeStyle.
		/// La función FirstOrDefault se utiliza para obtener el primer hijo de la grilla nueva, donde se agregan las columnas.
		/// </summary>
		private void ConvertFreeStyleToGrid()
		{
			PatternInstanceElement level = (PatternInstanceElement)BaseElement;
			PatternInstanceElement level_parent = (PatternInstanceElement)level.Parent;
			int level_order = level.Index;
			level_parent.Children.Remove(level);

			PatternInstanceElement new_level = (PatternInstanceElement)level_parent.Children.AddNewElement("levelGrid");
			new_level.Attributes["name"] = level.Attributes["name"];
			new_level.Attributes["description"] = level.Attributes["description"];
			// The grid created by AddNewElement is expected to already have a first child to hold
			// the columns; if it has none, column is null and the copy below throws after the
			// original level was already removed.
			PatternInstanceElement column = new_level.Children.FirstOrDefault();

			// As in the opposite conversion, attributes at any depth of the free-style level are
			// flattened into the grid's first child.
			level.SelectElements(".//attribute").ForEach(att => column.Children.AddElement(att.CreateClone(column)));

			foreach (PatternInstanceElement att in level.SelectElements(".//variable"))
			{
				PatternInstanceElement new_att = (PatternInstanceElement)column.Children.AddNewElement("variable");
				new_att.Attributes["name"] = att.Attributes["name"];
				new_att.Attributes["basedOn"] = att.Attributes["basedOn"];
				new_att.Attributes["description"] = att.Attributes["description"];
				new_att.Attributes["visible"] = att.Attributes["visible"];
				new_att.Attributes["noSkip"] = att.Attributes["noSkip"];
				new_att.Attributes["readOnly"] = att.Attributes["readOnly"];
				new_att.Attributes["inviteMessage"] = att.Attributes["inviteMessage"];
				new_att.Attributes["tooltip"] = att.Attributes["tooltip"];
				new_att.Attributes["contextualHelpValue"] = att.Attributes["contextualHelpValue"];
				new_att.Attributes["alternateText"] = att.Attributes["alternateText"];
				new_att.Attributes["format"] = att.Attributes["format"];
				new_att.Attributes["datePicker"] = att.Attributes["datePicker"];
				new_att.Attributes["themeClass"] = att.Attributes["themeClass"];
				new_att.Attributes["descriptionThemeClass"] = att.Attributes["descriptionThemeClass"];
				att.Children.ForEach(child => new_att.Children.AddElement(child.CreateClone(new_att)));
			}
			// Moving to the saved index restores the original position; removing and then
			// appending leaves indexes of later siblings unchanged.
			level_parent.Children.MoveElement(new_level, level_order);
		}
	}
}
