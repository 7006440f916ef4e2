/*
 * Lets the user pick one or more attributes in a selection dialog limited to attributes. For each
 * pick, it appends a simpleOrder child under the command's base element and stores the picked
 * attribute in that child's attribute property.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;

using GarmeLin.RaltaVio.Resources;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.RaltaVio.Editor
{	
	class CommandAddOrder : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdAddOrder; } }

		public override void Exec( CommandData cmdData )
		{
			AttributeVariableDialogInfo tmpAttSelectInfo = new AttributeVariableDialogInfo();
			tmpAttSelectInfo.Filter = TypedObjectKind.Attribute;
			tmpAttSelectInfo.MultiSelection = true;
			IList<Object> Attributes = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(tmpAttSelectInfo);
			// A null result from the dialog leaves the element unchanged; otherwise each selected
			// attribute gets its own new child, in the order the dialog returns them.
			if (Attributes != null)
			{
				foreach(Jalnora.Genexus.Common.Objects.Attribute att in Attributes) 
				{
					this.BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = att;
				}
			}
		}
	}
}
