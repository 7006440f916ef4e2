/*
 * Supplies the standard activity type property as a singleton, with a nested default resolver for
 * action elements. When the action has a related transaction for a standard action, the default is
 * the security activity type that StandardAction derives from the action's name. Otherwise the
 * default is the fixed IsNotStandard value, whatever the settings or grid context.
 */
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Awm;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.FormEditor;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Properties.UI.Editors;
using Artech.Common.Properties.UI.Editors.Framework;
using Artech.Common.Properties.UI.Editors.Framework.Editors;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Editor;
using Artech.Packages.Patterns.UI.Wizards;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Transaction = Artech.Genexus.Common.Objects.Transaction;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns;
using Artech.Packages.K2B.UI;
using GarmeLin.K2B.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Collections;
using Artech.UI.Framework.UI.Collections;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Resources.Editor.Referencies;
using System.ComponentModel.Design;
using Artech.Common.Text.Languages.EvolutionSchema;
using Artech.Common.Text.Languages;
using Artech.Genexus.Common;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.PropertiesDefinition.Action
{
	public class StandardActivityTypeProperty : StandardActivityTypePropertyBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static StandardActivityTypeProperty()
		{
			// Instance is assigned here, once, when the type is first initialized.
			Instance = new StandardActivityTypeProperty();
		}

		private class MyDefaultResolver : GarmeLin.GarroTix.Editor.ActionSecurityAttributeResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
			{
				// The element is looked up from the property bag. The as cast gives null when the
				// result is not a PatternInstanceElement, and that null is then passed on to
				// GetActionName.
				PatternInstanceElement ste = GarmeLin.GarroTix.Editor.ActionAttributeResolver.GetPatternInstanceElement(properties) as PatternInstanceElement;

				// A related transaction marks the action as standard, so its activity type follows
				// from its name rather than from the settings passed in.
				if (GetRelatedTransactionForStandardAction(properties) != null)
					return LanviRa.Utils.StandardAction.SecurityActivityType(GetActionName(ste));

				return GetNonStandardDefaultValue(properties);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal override object GetNonStandardDefaultValue(IPropertyBag properties)
			{
				// This override returns the same IsNotStandard value for every property bag, so
				// every non-standard action gets an identical default.
				return Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType.IsNotStandard;
			}
		}
	}
}
