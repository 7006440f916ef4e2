/*
 * Lets the user pick one or more attributes in a selection dialog, then adds one new
 * filterAttribute child under the base element for each pick, named after that attribute and based
 * on it, with defaults taken from its control type and data type.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => Messages.CmdAddFilterVariable;

		public override void Exec(CommandData cmdData)
		{
			var di = new AttributeVariableDialogInfo {Filter = TypedObjectKind.Attribute};
			di.MultiSelection = true;
			var sr = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(di);

			// A null selection adds no elements.
			if (sr != null)
			{
				foreach (Attribute sri in sr)
				{
					var newColumn = (PatternInstanceElement) BaseElement.Children.AddNewElement("filterAttribute");
					newColumn.Attributes["name"] = sri.Name;
					newColumn.Attributes["basedOn"] = sri;

					// Only attributes whose ControlType property reads 0 get allValue turned on.
					if (sri.GetPropertyValue<int>("ControlType") == 0)
					{
						newColumn.Attributes["allValue"] = true;
					}

					// Date and date-time attributes both default to a DateRange filter; other
					// types get no filterType.
					if (sri.Type == eDBType.DATE || sri.Type == eDBType.DATE_TIME)
					{
						newColumn.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}
	}
}
