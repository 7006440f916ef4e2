/*
 * Opens a multi-select attribute picker filtered to attributes and, for each chosen attribute,
 * appends a "simpleOrder" child element to the command's base element, storing that attribute in
 * the child's "attribute" property.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
namespace GarmeLin.GarroTix.Editor
{
	class CommandAddOrder: PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdAddOrder;
			}
		}
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo dialogInfo = new AttributeVariableDialogInfo();
			dialogInfo.Filter = TypedObjectKind.Attribute;
			dialogInfo.MultiSelection = true;
			IList<object> list = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);
			// A null result adds nothing; otherwise one child is appended per selected item, in
			// the order the picker returns them, and each item is cast to Attribute.
			if (list != null)
			{
				foreach (Attribute attribute in list)
				{
					this.BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = attribute;
				}
			}
		}
	}
}
