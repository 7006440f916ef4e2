/*
 * Defines a singleton boolean property that marks a report column as multi-line. One nested
 * resolver object acts as both the visibility resolver and the default resolver. Both read the
 * column's data type only when UseInReport is true, taking it from the attribute, or from basedOn
 * when no attribute is set. The property is visible for character and long-varchar types, and it
 * defaults to true when that type's length exceeds 80.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Transactions = Artech.Genexus.Common.Objects.Transaction;
using Attributes = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	public class IsMultiLineReportColumnProperty : Property<bool>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static IsMultiLineReportColumnProperty()
		{
			Instance = new IsMultiLineReportColumnProperty();
		}

		public static IsMultiLineReportColumnProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			private set;
		}

		// The constructor Instance calls.
		private IsMultiLineReportColumnProperty() : base("IsMultiLineReportColumn", "Is multi-line report column")
		{
			// A single shared object means visibility and the default always judge the same data
			// type.
			var propertyResolvers = new resolvers();
			VisibleResolver = propertyResolvers;
			DefaultResolver = propertyResolvers;
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.Definition;
			}
		}

		private class resolvers : IDefaultResolver, IVisibleResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// These are the names of the properties the resolvers read, returned by
			/// GetDependencies.
			/// </summary>
			private static string[] dependencies = new string[]
			{
				"UseInReport",
				"attribute",
				"basedOn"
			};

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				ITypedObject dataType;
				// IsVisible returns true only for a non-null type, so Length is never read on null
				// below. For example, a CHARACTER of length 100 defaults to true and one of length
				// 80 defaults to false.
				if (IsVisible(properties))
				{
					dataType = GetDataType(properties);
					value = dataType.Length > 80;
				}
				else
				{
					value = false;
				}
				// A default is always supplied, and it is false whenever the property is hidden.
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				if (dataType != null)
				{
					// CHARACTER, GX_BLOB_LONGVARCHAR and LONGVARCHAR are visible. Any other type,
					// or no type at all, hides the property.
					if (dataType.Type != eDBType.CHARACTER && dataType.Type != eDBType.GX_BLOB_LONGVARCHAR)
					{
						return dataType.Type == eDBType.LONGVARCHAR;
					}
					return true;
				}
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject dataType = null;
				// With UseInReport false the result stays null, which hides the property and makes
				// its default false.
				if (properties.GetPropertyValue<bool>("UseInReport"))
				{
					dataType = properties.GetPropertyValue<Attributes>("attribute");
					if (dataType == null)
					{
						dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
					}
				}
				return dataType;
			}
		}
	}
}
