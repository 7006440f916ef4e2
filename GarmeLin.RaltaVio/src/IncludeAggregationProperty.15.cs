/*
 * Defines a singleton property holding an IncludeAggregation_Enum value, with a nested resolver
 * that supplies its default and visibility. The property's value defaults to LimitedAgg. It is
 * visible only when the typed object stored under "attribute" has NUMERIC type, or the one under
 * "basedOn" when "attribute" is null. The static constructor creates the one instance, and
 * PropertyDefinition returns its Definition.
 */
using Artech.Common.Properties;
using System;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
			
		private class IncludeAggregationPropertyResolvers: IVisibleResolver, IDefaultResolver
		{

			/// <summary>
			/// These are the two property names that IsVisible reads.
			/// </summary>
			private static string[] dependencies = new string[] { "attribute", "basedOn" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default ignores the bag and returns LimitedAgg with true in every case.
				value = IncludeAggregation_Enum.LimitedAgg;
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// A missing type or any non-numeric type hides the property.
				var attribute = GetDataType(properties);
				return (attribute != null && attribute.Type == eDBType.NUMERIC);
			}

			private Jalnora.Genexus.Common.ITypedObject GetDataType(IPropertyBag properties)
			{
				Jalnora.Genexus.Common.ITypedObject dataType = properties.GetPropertyValue<Jalnora.Genexus.Common.ITypedObject>("attribute");
				// "attribute" takes precedence, and "basedOn" is read only when it is null.
				if (dataType == null)
					dataType = properties.GetPropertyValue<Jalnora.Genexus.Common.ITypedObject>("basedOn");

				return dataType;
			}
		}

        #region ISingleton Members
        private static IncludeAggregationProperty instance;

        public static IncludeAggregationProperty Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(
			                                             System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			                                             )] 
			get
			{
				return instance;
			}
		}
		/// <summary>
		/// The static constructor ensures Instance is set before its first use.
		/// </summary>
		static IncludeAggregationProperty()
		{
			instance = new IncludeAggregationProperty ();
		}

		public static PropDefinition PropertyDefinition
		{
			[System.Runtime.CompilerServices.MethodImpl(
			                                            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			                                            )] 
			get
			{
				return Instance.Definition;
			}
		}
		#endregion
	}
}
