/*
 * Editor command that opens an attribute picker allowing several picks, then appends a
 * "simpleOrder" child to the element the command runs on for each attribute chosen, storing that
 * attribute in the child's "attribute" property.
 */
using System.Collections;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Collections.Generic;
using GarmeLin.GarroTix.Resources;
using GarmeLin.GarroTix.Helpers;

namespace GarmeLin.GarroTix.Editor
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
			AttributeVariableDialogInfo dlgInfo = new AttributeVariableDialogInfo();
			dlgInfo.Filter = TypedObjectKind.Attribute;
			dlgInfo.MultiSelection = true;
			IList<object> attElements =
				GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dlgInfo);
			// A null result adds nothing, and each selected object is cast to Attribute, relying
			// on the Attribute-only filter set above.
			if (attElements != null)
			{
				foreach (Attribute att in attElements)
				{
					this.BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = att;
				}
			}
		}
	}
}
