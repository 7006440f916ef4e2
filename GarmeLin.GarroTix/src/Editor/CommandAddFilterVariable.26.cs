/*
 * Lets the user pick one or more attributes from a selection dialog and adds a filter child
 * element under the current pattern element for each one. Each new element takes its name and base
 * from the chosen attribute. A date or date-time attribute also gets a date-range filter type.
 */
using System.Collections.Generic;

using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using JalmeTec.Patterns.Custom;
using JalmeTec.Patterns.Objects;


namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => GarmeLin.GarroTix.Resources.Messages.CmdAddFilterVariable;

		public override void Exec(CommandData cmdData)
		{
			
				AttributeVariableDialogInfo dialogInfo = new AttributeVariableDialogInfo();
				dialogInfo.Filter = TypedObjectKind.WorkWithAttributes;
				dialogInfo.MultiSelection = true;
				IList<object> selectedobjects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);
				// A null result means nothing came back from the dialog, so no elements are added.
				if (selectedobjects != null)
				{

					// Each returned object is cast to Attribute, so the dialog filter must keep
					// returning only attributes.
					foreach (Attribute selectedobject in selectedobjects)
					{
						PatternInstanceElement result = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
						result.Attributes["name"] = selectedobject.Name;
						result.Attributes["basedOn"] = selectedobject;
						// An attribute whose ControlType property reads 0 gets allValue set to
						// true. Any other value leaves allValue untouched.
						if (selectedobject.GetPropertyValue<int>("ControlType") == 0)
						{
							result.Attributes["allValue"] = true;
						}
						if (selectedobject.Type == eDBType.DATE || selectedobject.Type == eDBType.DATE_TIME)
						{
							result.Attributes["filterType"] = "DateRange";
						}
					}
				}
			
		}
	}
}
