/*
 * Adds filters to a pattern instance from attributes the user picks. The command opens a
 * multi-select attribute dialog and turns each chosen attribute into a new filterAttribute child
 * of BaseElement.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using System;
using Jalnora.Genexus.Common.Types;
using Microsoft.Win32;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.Genexus.Common.Parts.SDPanel;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common;
using Jalnora.Common.Properties;
using System.ComponentModel;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Messages.CmdAddFilterVariable; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			var v = new AttributeVariableDialogInfo();
			v.MultiSelection = true;
			v.Filter = TypedObjectKind.Attribute;

			// A null result leaves BaseElement unchanged; otherwise each returned item gets its
			// own new child element.
			var selectedItems = Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(v);
			if (selectedItems != null)
			{
				foreach (Jalnora.Genexus.Common.Objects.Attribute attr in selectedItems)
				{
					var patternInstance = this.BaseElement.Children.AddNewElement("filterAttribute");
					patternInstance.Attributes["name"] = attr.Name;
					patternInstance.Attributes["basedOn"] = attr;
					// allValue is set only when the attribute's ControlType property reads 0; for
					// any other value the new element keeps its default.
					if (attr.GetPropertyValue<int>("ControlType") == 0)
					{
						patternInstance.Attributes["allValue"] = true;
					}
					// DATE and DATETIME attributes become DateRange filters; every other type
					// keeps the default filterType.
					switch (attr.Type)
					{
						case eDBType.DATE:
						case eDBType.DATETIME:
							patternInstance.Attributes["filterType"] = "DateRange";
							break;
					}
				}
			}
		}
	}
}
