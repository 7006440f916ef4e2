/*
 * Pattern editor command that opens a multi-select attribute picker and adds one "simpleOrder"
 * child element under the current element for each attribute chosen. Each new child stores its
 * attribute in its "attribute" property.
 */
using System.Collections.Generic;

using Artech.Architecture.UI.Framework.CommandDesigner;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddOrder; }
		}

		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo attVarInfo = new AttributeVariableDialogInfo();
			attVarInfo.Filter = TypedObjectKind.Attribute;
			attVarInfo.MultiSelection = true;
			// A null result is skipped by the check below, so nothing is added.
			IList<object> attrs = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attVarInfo);
			if (attrs != null)
			{
				// The foreach casts each returned object to Attribute; the filter set above limits
				// the picker to attributes.
				foreach (Attribute attribute in attrs)
				{
					// Each pass appends a new child, so running the command again with the same
					// attribute adds another entry.
					BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = attribute;
				}
			}
		}
	}
}
