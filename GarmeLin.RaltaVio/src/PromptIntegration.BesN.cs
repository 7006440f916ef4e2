/*
 * Defines the IncludeAggregation enum property as a single shared instance. The instance is
 * created in the static constructor, and its definition is exposed through PropertyDefinition. The
 * nested resolver supplies the enum default as the default value. It shows the property only when
 * the element's data type is CHARACTER, taking that type from "attribute", or from "basedOn" when
 * "attribute" is empty.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;
namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : LanviRa.Utils.Property<IncludeAggregation_Enum>
	{
		private static readonly IncludeAggregationProperty instance;

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			/// <summary>
			/// These are the two keys the resolver reads, so visibility depends on them.
			/// </summary>
			private static readonly string[] dependencies;

			static IncludeAggregationPropertyResolvers()
			{
				dependencies = new string[] { "attribute", "basedOn" };
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = default(IncludeAggregation_Enum);
				// Returning true reports that a default was supplied.
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				return dataType != null && dataType.Type == eDBType.CHARACTER;
			}

			/// <summary>
			/// "basedOn" is consulted only when "attribute" yields null. If both are null, the
			/// property is hidden.
			/// </summary>
			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject t = properties.GetPropertyValue<ITypedObject>("attribute");
				if (t == null)
				{
					t = properties.GetPropertyValue<ITypedObject>("basedOn");
				}

				return t;
			}
		}

		public static IncludeAggregationProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static IncludeAggregationProperty()
		{
			instance = new IncludeAggregationProperty();
		}
	}
}
