/*
 * Exposes one shared boolean property marking a report column as multi-line. Its nested resolver
 * takes the data type from "attribute", falling back to "basedOn", but only when "UseInReport" is
 * true. The property is visible only for character, varchar and long varchar types. Its default
 * becomes true for those types when their length exceeds 80.
 */
using System;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Definition;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Language.Parser.Tokens;
using Artech.Common.Properties;
using Artech.Common.Serialization.Metadata;
using Artech.Core;
using Artech.Core.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Expressions;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	public partial class IsMultiLineReportColumnProperty : LanviRa.Utils.Property<bool>
	{
		private static IsMultiLineReportColumnProperty _instance;

		static IsMultiLineReportColumnProperty()
		{
			_instance = new IsMultiLineReportColumnProperty();
		}

		public static IsMultiLineReportColumnProperty Instance { get { return _instance; } }

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition { get { return (Jalnora.Common.Properties.PropDefinition)Instance.Definition; } }

		private class resolvers : Jalnora.Common.Properties.IVisibleResolver, Jalnora.Common.Properties.IDefaultResolver
		{
			private static string[] dependencies;

			public string[] GetDependencies()
			{
				return dependencies;
			}
			static resolvers()
			{
				// Includes UseInReport because GetDataType returns null when it is false, which
				// hides the property and forces the default to false.
				dependencies = new string[] { "UseInReport", "attribute", "basedOn" };
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				if (IsVisible(properties))
				{
					//If the length of the attribute is greater than 80, the default value is True.
					ITypedObject dataType = GetDataType(properties);
					// IsVisible being true means GetDataType returned non-null, so Length can be
					// read. For example, a length of 100 gives true, while exactly 80 gives false
					// because the comparison is strict.
					value = (dataType.Length > 80);
					return true;
				}
				else
				{
					// Every hidden case, such as UseInReport being false or the type being numeric
					// or date, defaults to false.
					value = false;
					return true;
				}
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject typed = GetDataType(properties);
				if (typed != null && (typed.Type == eDBType.CHARACTER || typed.Type == eDBType.LONGVARCHAR || typed.Type == eDBType.VARCHAR))
				{
					return true;
				}
				return false;
			}

			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject typed = null;
				// When UseInReport is false, the method returns null regardless of what
				// "attribute" or "basedOn" hold.
				if (properties.GetPropertyValue<bool>("UseInReport"))
				{
					// "attribute" is read as an Attribute and takes priority, and "basedOn" is
					// read only when that yields null.
					typed = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");
					if (typed == null)
					{
						typed = properties.GetPropertyValue<ITypedObject>("basedOn");
					}
				}
				return typed;
			}
		}

	}
}
