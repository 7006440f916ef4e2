/*
 * Adds sort orders to the pattern element the command runs on. It opens a multi-select dialog
 * limited to attributes, then appends one "simpleOrder" child per chosen attribute and stores that
 * attribute in the child's "attribute" property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Objects;
using Artech.Common.Helpers.Errors;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Template.Base.Helpers;
using Artech.Template.Base.Helpers.Commands;
using Artech.Template.Base.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Services;
using Artech.Architecture.Common.Collections;
using System.ComponentModel;
using Artech.Packages.Patterns.UI;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Resources;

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
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.MultiSelection = true;
			info.Filter = TypedObjectKind.Attribute;
			IList<object> list = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);

			// A null result is treated as nothing selected, so no elements are added.
			if (list != null)
			{
				// Each selected item is cast to an attribute, which the Attribute-only filter
				// above relies on.
				foreach (Jalnora.Genexus.Common.Objects.Attribute attr in list)
				{
					// Children are appended in the order the list returns them, one per attribute,
					// with no check against orders already present.
					this.BaseElement.Children.AddNewElement("simpleOrder")
													   .Attributes["attribute"] = attr;
				}
			}
		}
	}
}
