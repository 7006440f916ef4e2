/*
 * Supplies a singleton security property whose values are typed by
 * Enumeration.StandardSecurityType and whose default comes from a nested resolver: when the action
 * has a related transaction, the default is the activity type StandardAction maps from the
 * action's name, otherwise it is Write.
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Editor;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;


namespace GarmeLin.GarroTix.PropertiesDefinition.Action
{
	public class StandardActivityTypeProperty : StandardActivityTypePropertyBase
	{
		public static readonly StandardActivityTypeProperty Instance = new StandardActivityTypeProperty();

		/// <summary>
		/// Private so that Instance stays the only object; the two members are set after the base
		/// constructor has run.
		/// </summary>
		private StandardActivityTypeProperty() : base("item\\Security")
		{
			ValuesType = typeof(Enumeration.StandardSecurityType);
			DefaultResolver = new MyDefaultResolver();
		}

		private class MyDefaultResolver : ActionSecurityAttributeResolver
		{
			protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings,
				IPropertyBag properties, bool isInGridInterface)
			{
				PatternInstanceElement patternInstanceElement = GetPatternInstanceElement(properties);
				// A non-null transaction marks a standard action.
				if (GetRelatedTransactionForStandardAction(properties) != null)
				{
					return StandardAction.SecurityActivityType(GetActionName(patternInstanceElement));
				}
					
				return GetNonStandardDefaultValue(properties);
			}

			internal override object GetNonStandardDefaultValue(IPropertyBag properties)
			{
				return StandardActivityType.Write;
			}
		}

	}
}
