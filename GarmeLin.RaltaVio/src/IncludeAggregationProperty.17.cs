/*
 * Defines the IncludeAggregation property, with one shared Instance whose Definition is exposed
 * statically. The nested resolvers give it a default of None and make it visible only when the
 * element's data type is numeric. That type comes from the "attribute" property, falling back to
 * "basedOn", and those two keys are declared as the resolver's dependencies.
 */
using System;
using Artech.Architecture.Common.Types;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Supplies None as the default and returns true to report that a value was given.
				value = IncludeAggregation_Enum.None;
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = this.GetDataType(properties);
				// For example, with "attribute" unset and "basedOn" a NUMERIC attribute, the
				// property is visible; with neither set, it is hidden.
				return dataType != null && dataType.Type == eDBType.NUMERIC;
			}

			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject typedObject;
				// "attribute" wins; "basedOn" is read only when "attribute" yields null.
				if ((typedObject = properties.GetPropertyValue<ITypedObject>("attribute")) == null)
				{
					typedObject = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return typedObject;
			}

			public IncludeAggregationPropertyResolvers()
			{
			}

			static IncludeAggregationPropertyResolvers()
			{
			}

			/// <summary>
			/// Lists the same two keys GetDataType reads, since visibility depends on them.
			/// </summary>
			private static string[] dependencies = new string[]
			{
				"attribute",
				"basedOn"
			};
		}
	}
}
