#region Imports

using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

#endregion

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Adds one simpleOrder child to the edited element for each attribute the user picks.
	/// </summary>
	internal class CommandAddOrder : PatternEditorCommand
	{
		// Este comando aparecerá en la ventana del Patterns Browser
		public override String Text { get { return GarmeLin.GarroTix.Resources.Messages.CmdAddOrder; } }

		/// <summary>
		/// Este método es llamado cuando se hace click en este comando. 
		/// </summary>
		/// <param name="cmdData">Una estructura conteniendo datos específicos del comando</param>
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo dialogInfo = new AttributeVariableDialogInfo() { Filter = TypedObjectKind.Attribute, MultiSelection = true };
			IList<object> objs = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);

			// A null result is treated as a cancelled dialog, so nothing is added.
			if (objs == null)
				return;

			// The loop casts every item to Attribute, which relies on the dialog filter returning
			// only attributes.
			foreach (Jalnora.Genexus.Common.Objects.Attribute attr in objs)
			{
				BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = attr;
			}

		}
	}
}
