/*
 * Decides the visibility, read-only state and default value of the contextual default flag on
 * filter attributes. The property shows only for a FilterAttribute whose Filter ancestor has a
 * Modes sibling with Insert on. It is editable only there, and only when the filter type is List
 * or Range. In that editable case the default is the based-on attribute reference, provided the
 * owning transaction includes that attribute and marks it as a contextual default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="bool"/> property FilterAttribute for SetAsContextualDefault.
	/// </summary>
	public class SetAsContextualDefaultForProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.SetAsContextualDefaultForPropertyBase
	{
		protected SetAsContextualDefaultForProperty()
		{
			// Replaces the inherited resolvers with MyResolver.
			Resolvers = new MyResolver();
		}

		/// <summary>
		/// Gets the one and only <see cref="SetAsContextualDefaultForProperty"/> instance.
		/// </summary>
		public static readonly SetAsContextualDefaultForProperty Instance = new SetAsContextualDefaultForProperty();

		class MyResolver : IDefaultResolver, IResolver, IVisibleResolver, IReadOnlyResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;

				// Not read-only implies that IsVisible succeeded, so element is a non-null
				// FilterAttribute here.
				if (!IsReadonly(properties, out PatternInstanceElement element))
				{
					// Any missing link in the chain gives null: no Transaction ancestor, no
					// reference, or an object that is not a Transaction.
					Transaction transaction = element.GetAncestor("Transaction")
						?.Attributes.GetPropertyValue<KBObjectReference>("transactionReference")
						?.GetKBObject(properties.Model()) as Transaction;

					if (transaction != null)
					{
						KBObjectReference basedOnReference = properties.GetPropertyValue<KBObjectReference>("basedOnReference");
						Attribute basedOnAttribute = basedOnReference?.GetKBObject(properties.Model()) as Attribute;
						if (basedOnAttribute != null)
						{
							TransactionAttribute transactionAttribute = transaction.Structure.GetAttribute(basedOnAttribute);
							// Example: if the transaction holds the attribute and its contextual
							// default property is true, the default becomes basedOnReference;
							// otherwise value stays null.
							if (transactionAttribute != null && Jalnora.SELDAZO.Common.ContextualDefaultProperty.Instance.GetValue(transactionAttribute.Properties))
							{
								value = basedOnReference;
							}
						}
					}
				}
				// Reports success only when a default reference was set.
				return value != null;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return IsVisible(properties, out PatternInstanceElement element);
			}

			public bool IsReadOnly(IPropertyBag properties)
			{
				return IsReadonly(properties, out PatternInstanceElement element);
			}

			private static bool IsVisible(IPropertyBag properties, out PatternInstanceElement element)
			{
				element = properties.OwnerElement();

				if (element?.Type == "FilterAttribute")
				{
					PatternInstanceElement parent = element.GetAncestor("Filter");

					PatternInstanceElement modesElement = parent?.GetSibling("Modes");
					// Visible only when the Modes sibling exists and its Insert flag is true.
					if (modesElement != null && modesElement.Attributes.GetPropertyValue<bool>("Insert"))
					{
						return true;
					}
				}
				return false;
			}

			private static bool IsReadonly(IPropertyBag properties, out PatternInstanceElement element)
			{
				if (IsVisible(properties, out element))
				{
					FilterType filterType = FilterTypeProperty.Instance.GetValue(element.Attributes);
					// Example: a List or Range filter is editable; any other filter type is
					// read-only.
					return !(filterType == FilterType.List || filterType == FilterType.Range);
				}
				// Hidden elements are always reported read-only, which also blocks the default
				// value.
				return true;
			}

			/// <summary>
			/// Names returned from GetDependencies; basedOnReference is the one read directly in
			/// GetDefaultValue.
			/// </summary>
			static string[] dependencies = { "basedOnReference", "filterType" };
		}
	}
}
