/*
 * Editor command that lets the user pick attributes and adds a simpleOrder child to the current
 * element for each one, storing the attribute in it.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdAddOrder;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
			// Only attributes can be chosen, several at once; a null result adds nothing,
			// otherwise one order element is added per selected attribute.
			var selected = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
			if (selected != null)
			{
				foreach (Attribute att in selected)
				{
					BaseElement.Children.AddNewElement("simpleOrder")
						.Attributes["attribute"] = att;
				}
			}
		}
	}
}
