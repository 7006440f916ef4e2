/*
 * Defines a boolean transaction-attribute property whose editor state depends on the attribute it
 * belongs to, reached through the shared Instance. The nested resolver looks up the owning
 * transaction attribute from the property bag. The property is hidden unless that attribute exists
 * and is not inferred. It is read-only when the attribute is inferred, has a formula, or has a
 * type outside ValidDataTypes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Structure;
using LanviRa.Utils;
using System;

namespace Jalnora.SELDAZO.Common
{
	public class ContextualDefaultProperty : Property<bool>
	{
		public static readonly string DisplayName = "Contextual Default";

		public static readonly ContextualDefaultProperty Instance = new ContextualDefaultProperty();
		protected ContextualDefaultProperty()
			: base("ContextualDefault", DisplayName)
		{
			this.Description = "When set to true, the default value for this attribute can be set by programs calling this transaction. See also Set as contextual default for property.";
			this.Category = "item\\SELDAZO Tools";
			this.ReturnDefault = ReturnDefaultOption.WhenInvisible;
			this.Visible = true;
			this.DefaultValue = false;

			this.Resolvers = new MyResolvers();
		}

		/// <summary>
		/// Only attributes of these four numeric types can keep the property editable; every other
		/// type makes IsReadOnly return true.
		/// </summary>
		static eDBType[] ValidDataTypes = new eDBType[]
		{
			eDBType.INT8,
			eDBType.INT16,
			eDBType.CURRENCY,
			eDBType.NUMERIC
	   };

		private class MyResolvers : IReadOnlyResolver, IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return EmptyStringArray;
			}

			public bool IsReadOnly(IPropertyBag properties)
			{
				TransactionAttribute ta = (PropertyBag.Owner(properties) as TransactionAttributeProperties)
				   ?.Attribute;

				// Returns false, so editable, when no owning attribute resolves. Example: a
				// non-inferred NUMERIC attribute without a formula is editable, while any type not
				// in ValidDataTypes gives FindIndex -1 and so read-only.
				return ta?.Attribute != null &&
				   (
					  ta.IsInferred ||
					  Array.FindIndex(ValidDataTypes, a => a == ta.Attribute.Type) == -1 ||
					  ta.Attribute.Formula != null
				   );
			}

			public bool IsVisible(IPropertyBag properties)
			{
				TransactionAttribute ta = (PropertyBag.Owner(properties) as TransactionAttributeProperties)
				   ?.Attribute;

				if (ta == null)
				{
					return false;
				}

				return !ta.IsInferred;
			}
		}
	}
}
