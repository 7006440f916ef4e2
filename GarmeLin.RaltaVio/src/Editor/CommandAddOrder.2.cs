/*
 * Lets the user pick several attributes in a dialog and adds one simpleOrder child to the base
 * element for each selected attribute. Each new child stores the attribute in its "attribute"
 * property.
 */
using Artech.Common.Helpers.Structures;
using Artech.Common.Framework.Commands;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.JsonTemplating;

using Artech.Genexus.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;

using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text => Messages.CmdAddOrder;

		public override void Exec(CommandData cmdData)
		{
			var data = new AttributeVariableDialogInfo();
			// These settings must be made before the dialog opens, because the dialog reads them.
			data.Filter = TypedObjectKind.AllAttributeTypes;
			data.MultiSelection = true;
			var attributes = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(data);
			// A null selection adds no orders.
			if (attributes != null)
			{
				foreach (Jalnora.Genexus.Common.Objects.Attribute att in attributes)
				{
					var orderElement = (PatternInstanceElement) BaseElement.Children.AddNewElement("simpleOrder");
					orderElement.Attributes["attribute"] = att;
				}
			}
		}
	}
}
