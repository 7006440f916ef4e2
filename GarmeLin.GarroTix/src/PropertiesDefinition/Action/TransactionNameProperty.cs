/*
 * Supplies a singleton property whose default is the name of the transaction related to a standard
 * action, or an empty string when there is none. Its resolver reports the base dependencies plus
 * two more names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using GarmeLin.GarroTix.Editor;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;


namespace GarmeLin.GarroTix.PropertiesDefinition.Action
{
	public class TransactionNameProperty : TransactionNamePropertyBase
	{
		public static readonly TransactionNameProperty Instance = new TransactionNameProperty();

		/// <summary>
		/// Static fields initialize in textual order, so this is assigned after Instance is built;
		/// that works because only GetDependencies reads it.
		/// </summary>
		private static string[]
			m_dependencies =
				new List<string>(BaseDependencies)
				{ 
					EntitySecurityNameTrnProperty.Instance.Name,
					"name"
				}.ToArray();
		private TransactionNameProperty()
		{
			DefaultResolver = new MyDefaultResolver();
		}

		private class MyDefaultResolver : ActionSecurityAttributeResolver
		{
			protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings,
				IPropertyBag properties, bool isInGridInterface)
			{
				Transaction trn = GetRelatedTransactionForStandardAction(properties);
				// A missing transaction or a null Name both fall back to the empty string.
				return trn?.Name ?? GetNonStandardDefaultValue(properties);
			}

			internal override object GetNonStandardDefaultValue(IPropertyBag properties)
			{
				return string.Empty;
			}

			public override string[] GetDependencies()
			{
				return m_dependencies;
			}
		}
	}
}
