/*
 * Lets the user pick attributes in a multi-select dialog and adds one filter element under the
 * current pattern element for each attribute chosen. Each new element records the attribute's name
 * and a reference to the attribute itself. An attribute whose ControlType property is 0 also gets
 * allValue set to true. Date and date-time attributes get the DateRange filter type.
 */
using System.Collections.Generic;

using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Localization;
using Artech.Common.Messages;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.WindowToolBars;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Structure;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text { get { return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterVariable; } }

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new Architecture.UI.Framework.Services.AttributeVariableDialogInfo();
			// Limiting the dialog to attributes is what lets the loop below cast each selected
			// item to Attribute.
			info.Filter = Architecture.UI.Framework.Services.TypedObjectKind.Attribute;

			info.MultiSelection = true;
			IList<object> selectedObjects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);

			// With a null result nothing is added.
			if (selectedObjects != null)
			{
				foreach (System.Object element in selectedObjects)
				{
					// Add a filter element based on the selected attribute.
					Attribute attribute = (Attribute)element;
					// A new filterAttribute child is appended for every selection, with no check
					// for an existing filter on the same attribute.
					PatternInstanceElement attributeElement = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
					attributeElement.Attributes["name"] = attribute.Name;
					attributeElement.Attributes["basedOn"] = attribute;
					// ControlType is read as an integer, and only the value 0 turns on allValue.
					if (((PropertiesObject)attribute).GetPropertyValue<int>("ControlType") == 0)
						attributeElement.Attributes["allValue"] = true;
					// DATE and DATE_TIME both map to DateRange; other types keep whatever filter
					// type the new element starts with.
					if ((attribute.Type == eDBType.DATE) || (attribute.Type == eDBType.DATE_TIME))
						attributeElement.Attributes["filterType"] = "DateRange";
				}
			}
		}
	}
}
