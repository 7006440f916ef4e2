#pragma warning disable CS8073 // La expresión siempre va a ser igual porque un valor de este tipo nunca es igual a 'null'
#pragma warning disable 1591  // Publicar el comentario de la documentación de miembros públicos

using System;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterVariable; }
		}

		/// <summary>
		/// Lets the user pick several attributes and adds one filterAttribute child per selected
		/// item.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			var attributeVariableDialogInfo = new AttributeVariableDialogInfo();
			attributeVariableDialogInfo.Filter = TypedObjectKind.Attribute;
			attributeVariableDialogInfo.MultiSelection = true;
			var attributeVariableDialogResult = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attributeVariableDialogInfo);

			// A null result means the dialog was cancelled, so nothing is added.
			if (attributeVariableDialogResult != null)
			{
				foreach (Jalnora.Genexus.Common.Objects.Attribute item in attributeVariableDialogResult)
				{
					// Each selection adds a new element, so choosing the same attribute twice gives
					// duplicate filters.
					var filterElement = this.BaseElement.Children.AddNewElement("filterAttribute");
					filterElement.Attributes["name"] = item.Name;
					filterElement.Attributes["basedOn"] = item;

					//si es combo box(ControlType==0), tengo que agregar el check All
					if (item.GetPropertyValue<int>("ControlType") == 0)
					{
						// A combo box filter gets an all option so the user can leave the filter
						// unrestricted.
						filterElement.Attributes["allValue"] = true;
					}

					//Usa control date range para los campos de fecha
					if (item.Type == eDBType.DATE || item.Type == eDBType.DATETIME)
						filterElement.Attributes["filterType"] = "DateRange";
				}
			}

		}
	}
}
