/*
 * Adds filter entries to the current pattern element from attributes the user picks in a
 * multi-select dialog. Each chosen attribute becomes a new "filterAttribute" child, named after
 * the attribute and based on it, with extra defaults that depend on its control type and data
 * type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Extensibility;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => Patterns.GarroTix.Resources.Messages.CmdAddFilterVariable;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
			info.Filter = TypedObjectKind.Attribute;
			info.MultiSelection = true;
		
			// The type test fails for null or for any result that is not a list, so in those cases
			// nothing is added.
			if (GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info) is IList<object> attsOrVars)
			{
				foreach (Jalnora.Genexus.Common.Objects.Attribute a in attsOrVars)
				{
					PatternInstanceElement filterAtt = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
					filterAtt.Attributes["name"] = a.Name;
					filterAtt.Attributes["basedOn"] = a;
					// Attributes whose ControlType is 0 get allValue set to true; other attributes
					// leave it unset.
					if (a.GetPropertyValue<int>("ControlType") == 0)
						filterAtt.Attributes["allValue"] = true;
					// Date and datetime attributes get a DateRange filter; other types keep the
					// element's default filterType.
					if (a.Type == eDBType.DATE || a.Type == eDBType.DATETIME)
						filterAtt.Attributes["filterType"] = "DateRange";
				}
			}
		}
	}
}
