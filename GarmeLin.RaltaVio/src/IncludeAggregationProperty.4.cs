/*
 * A single shared Property instance for IncludeAggregation_Enum, whose resolvers give the default
 * value and decide visibility. The property is shown only when the typed object under "attribute",
 * or under "basedOn" if that is null, is BOOLEAN. It reports those two property names as its
 * dependencies.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
	public partial class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		static IncludeAggregationProperty()
		{
			ic = new IncludeAggregationProperty();
		}
		public static IncludeAggregationProperty Instance
		{
			get
			{
				return ic;
			}
		}
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return (PropDefinition)Instance.Definition;
			}
		}
		private partial class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			static IncludeAggregationPropertyResolvers()
			{
				dependencies = new string[] { "attribute", "basedOn" };
			}
			public string[] GetDependencies()
			{
				return dependencies;
			}
			/// <summary>
			/// Always succeeds, and returns the enum's default value.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = default(IncludeAggregation_Enum);
				return true;
			}
			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				return dataType != null && dataType.Type == eDBType.BOOLEAN;
			}
			/// <summary>
			/// "attribute" takes precedence, and "basedOn" is read only when it is null; when both
			/// are null, IsVisible returns false.
			/// </summary>
			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject result = properties.GetPropertyValue<ITypedObject>("attribute");
				if (result == null)
				{
					result = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return result;
			}
		}
	}
}
