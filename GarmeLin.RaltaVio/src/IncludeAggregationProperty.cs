/*
 * Defines a property holding an IncludeAggregation_Enum value, reached through one shared Instance
 * and its definition. Its nested resolver supplies NONE as the default and shows the property only
 * when the resolved typed object is numeric.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		public static IncludeAggregationProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get; } = new IncludeAggregationProperty();

		public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)] get => Instance.Definition; }

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			/// <summary>
			/// These are the two property names that GetDataType reads.
			/// </summary>
			private static string[] dependencies = new string[] { "attribute", "basedOn" };

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = (object)IncludeAggregation_Enum.NONE;
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				if (dataType != null && dataType.Type == eDBType.NUMERIC)
				{
					return true;
				}
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject typedObject = null;
				typedObject = properties.GetPropertyValue<ITypedObject>("attribute");
				// basedOn is read only when attribute yields null; if both are null, IsVisible
				// returns false.
				if (typedObject == null)
				{
					typedObject = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return typedObject;
			}
		}
	}
}
