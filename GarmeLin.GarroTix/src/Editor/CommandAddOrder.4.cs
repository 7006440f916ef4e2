/*
 * Lets the user pick attributes in the attribute/variable selection dialog and appends one
 * "simpleOrder" child to the pattern instance element being edited for each chosen attribute. The
 * selected attribute is stored in that child's "attribute" property. The work happens inside Exec,
 * and nothing persists between runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections.Filters;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Common.UI;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Wizard;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Strategies;
using Artech.Common.Helpers.Structures;
using Artech.Core;
using GarmeLin.GarroTix.Editor;
using Artech.Packages.Patterns;
using Artech.Common.Util;
using Artech.Common;
using Jalnora.SELDAZO.Common.UI;
using Artech.Genexus.Common.Parts.SDSection;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Common.Matching;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common.Parts.Variables;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text
		{
			get 
			{
				// The menu caption comes from the resource table, so it does not depend on the
				// element or the selection.
				return Resources.Messages.CmdAddOrder;
			}
		}

		/// <summary>
		/// Exec changes the element tree only after the dialog returns, so an empty or null result
		/// changes nothing. BaseElement is cast to PatternInstanceElement for each attribute added.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			// Multi-selection allows several order children to be added in one run of the command.
			info.MultiSelection = true;


			info.Filter = TypedObjectKind.NotDefined;

			// The result is a list of plain objects because attributes and variables can come back
			// mixed, so each item has to be type-tested before it is used.
			IList<object> selectedAttrVars = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);

			// A null result returns without touching the element.
			if (selectedAttrVars != null)  
			{
				// Only selected items that are attributes are used; variables in the selection
				// are skipped. Children are appended in selection order, one per
				// attribute, and duplicates are not checked.
				foreach (object selectedItem in selectedAttrVars)
				{
					// Items that are not this Attribute type, such as variables, turn into null
					// through the as-cast and are then skipped.
					Jalnora.Genexus.Common.Objects.Attribute selectedAttr = selectedItem as Jalnora.Genexus.Common.Objects.Attribute;
					if (selectedAttr == null)
						continue;
					((this.BaseElement as PatternInstanceElement).Children.AddNewElement("simpleOrder") as PatternInstanceElement).Attributes["attribute"] = selectedAttr;
				}
			}
		}
	}
}
