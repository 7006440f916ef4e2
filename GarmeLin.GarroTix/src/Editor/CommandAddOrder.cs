/*
 * Lets the user pick attributes in the selection dialog and adds one simpleOrder child per pick
 * under the element the command runs on.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrder : PatternEditorCommand
	{
		public CommandAddOrder(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdAddOrder;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = Artech.Genexus.Common.TypedObjectKind.Attribute;
			info.MultiSelection = true;
			// The dialog is limited to attributes and allows several picks. A null result adds
			// nothing.
			IList<object> attVarCollection = Artech.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			if (attVarCollection != null)
			{

				foreach (object obj in attVarCollection)
				{
					Artech.Genexus.Common.Objects.Attribute att = obj as Artech.Genexus.Common.Objects.Attribute;
					// Each pick gets its own order element in the order the list returns, so
					// picking A and B yields two single-attribute orders, not one combined order.
					base.BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = att;
				}

			}
		}
	}
}
