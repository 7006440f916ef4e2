/*
 * Exposes one shared IncludeAggregation_Enum property whose nested resolver decides both its
 * visibility and its default. The resolver reads the property bag's "attribute" value, falling
 * back to "basedOn". The property is shown only when the resulting typed object is numeric, and
 * its default is always No.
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
	public partial class IncludeAggregationProperty : LanviRa.Utils.Property<IncludeAggregation_Enum>
	{
		/// <summary>
		/// Created once by the static constructor and shared by every caller through Instance and
		/// PropertyDefinition.
		/// </summary>
		private static IncludeAggregationProperty _instance;

		static IncludeAggregationProperty()
		{
			_instance = new IncludeAggregationProperty();
		}

		public static IncludeAggregationProperty Instance { get { return _instance; } }

		/// <summary>
		/// Casts the base Definition to the Jalnora PropDefinition type, so a Definition of another
		/// type throws InvalidCastException.
		/// </summary>
		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition { get { return (Jalnora.Common.Properties.PropDefinition)Instance.Definition; } }

		private class IncludeAggregationPropertyResolvers : Jalnora.Common.Properties.IVisibleResolver, Jalnora.Common.Properties.IDefaultResolver
		{
			private static string[] dependencies;

			public string[] GetDependencies()
			{
				return dependencies;
			}
			static IncludeAggregationPropertyResolvers()
			{
				// Names the two keys that GetDataType reads, which are the values visibility
				// depends on.
				dependencies = new string[] { "attribute", "basedOn" };
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The bag is ignored here, so the default is No whether or not the property is
				// visible.
				value = IncludeAggregation_Enum.No;
				return true;
			}


			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject typed = GetDataType(properties);
				// If both keys are null, or the type is anything other than numeric, the property
				// is hidden.
				if (typed != null && typed.Type == eDBType.NUMERIC)
				{
					return true;
				}
				return false;
			}

			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject typed;

				// "attribute" takes priority, and "basedOn" is consulted only when "attribute"
				// yields null.
				typed = properties.GetPropertyValue<ITypedObject>("attribute");
				if (typed == null)
				{
					typed = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return typed;
			}
		}

	}
}
