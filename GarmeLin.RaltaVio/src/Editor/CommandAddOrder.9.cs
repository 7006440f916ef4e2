/*
 * Lets the user pick attributes in a multi-select dialog and adds a simpleOrder child under the
 * command's base element for each one, storing the attribute object itself under the "attribute"
 * key.
 */
namespace GarmeLin.RaltaVio.Editor
{
	using System;
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Commands;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Architecture.UI.Framework.Selection;
	using Artech.Common.Framework.Commands;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Services;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Engine;
	using Artech.Packages.Patterns.Custom;

	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text
		{
			get { return Patterns.RaltaVio.Resources.Messages.CmdAddOrder; }
		}

		public override void Exec(CommandData cmdData)
		{

			AttributeVariableDialogInfo dialogInfo = new Jalnora.Architecture.UI.Framework.Services.AttributeVariableDialogInfo();
			dialogInfo.Filter = Jalnora.Architecture.UI.Framework.Services.TypedObjectKind.Attribute;
			dialogInfo.MultiSelection = true;
			IList<object> atts = Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);
			// A null result from the dialog adds nothing; otherwise one simpleOrder element is
			// created per selected item, in list order.
			if (atts != null)
			{
				foreach (Jalnora.Genexus.Common.Objects.Attribute att in atts)
				{
					PatternInstanceElement order = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("simpleOrder");
					// Only the attribute reference is stored; no name or type-specific settings
					// are set.
					order.Attributes["attribute"] = att;
				}
			}
		}
	}
}
