/*
 * Defines the abstract ControlType property, whose offered values and default both depend on
 * whether the proxy reports a collection context. GetValues narrows the enum to the types allowed
 * in that context and sorts them by display text, and the default resolver picks a type from that
 * same list. Display text comes from each enum member's DescriptionAttribute, and GetValueFromName
 * maps text back to a member, so names and values round-trip through GetControlTypeDescription.
 * The static helpers expose the same collection rules to other code.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ControlTypeProperty : Property<LanviRaControlType_Enum>
	{
		#region PropertyName
		public const string PropertyName = "ControlType";
		#endregion

		#region Constructors
		protected ControlTypeProperty(IControlInfoResolverProxy proxy) : base(PropertyName, "Control type")
		{
			DefaultResolver = new ControlTypeDefaultResolver(proxy);
			ValuesResolver = new ControlTypeValuesResolver(proxy);
		}
		#endregion

		#region Properties
		/// <summary>
		/// These are the only control types offered for collection variables. EditLanviRa is the
		/// one that is valid only for collections.
		/// </summary>
		private static readonly LanviRaControlType_Enum[] controlsSupportingCollections = new LanviRaControlType_Enum[]
		{
			LanviRaControlType_Enum.DynamicComboBoxLanviRa,
			LanviRaControlType_Enum.DynamicListBoxLanviRa,
			LanviRaControlType_Enum.SuggestLanviRa,
			LanviRaControlType_Enum.ToggleLanviRa,
			LanviRaControlType_Enum.ImageRegionSelectorLanviRa,
			LanviRaControlType_Enum.EditLanviRa,
			LanviRaControlType_Enum.ColorOptionPickerLanviRa,
		};
		#endregion

		#region Methods
		public static bool SupportsCollectionVariables(LanviRaControlType_Enum value)
		{
			return controlsSupportingCollections.Contains(value);
		}

		/// <summary>
		/// EditLanviRa is the only type refused outside collections, so every other member is
		/// offered for scalars, including the remaining collection types.
		/// </summary>
		public static bool SupportsNonCollectionVariables(LanviRaControlType_Enum value)
		{
			return value != LanviRaControlType_Enum.EditLanviRa;
		}

		public static bool IsUserControl(LanviRaControlType_Enum value)
		{
			// Treats any member whose underlying integer is above 100 as a user control; a value
			// of exactly 100 is not one.
			return (int)value > 100;
		}

		public static string GetControlTypeDescription(LanviRaControlType_Enum v)
		{
			// Reflection path: the enum value's name, then its field, then the first
			// DescriptionAttribute on it. Each member must carry that attribute, because indexing
			// [0] on an empty result throws. An undefined value yields a null name, which
			// GetMember rejects.
			return (typeof(LanviRaControlType_Enum).GetMember(typeof(LanviRaControlType_Enum).GetEnumName(v))[0].GetCustomAttributes(typeof(DescriptionAttribute), false)[0] as DescriptionAttribute).Description;
		}
		#endregion

		#region ControlTypeValuesResolver
		internal class ControlTypeValuesResolver : IValuesResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal ControlTypeValuesResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region IValuesResolver members
			public string GetNameFromValue(object value)
			{
				return GetControlTypeDescription((LanviRaControlType_Enum)value);
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				// Linear scan by display text. A name that matches no description makes First
				// throw, and if two members share a description, the first in Enum.GetValues order
				// wins.
				return Enum.GetValues(typeof(LanviRaControlType_Enum)).OfType<LanviRaControlType_Enum>().First(v => GetControlTypeDescription(v) == name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The offered list is filtered by context: collections get
				// controlsSupportingCollections, everything else gets every type except
				// EditLanviRa.
				IEnumerable<LanviRaControlType_Enum> values = Enum.GetValues(typeof(LanviRaControlType_Enum)).OfType<LanviRaControlType_Enum>();

				if (proxy.IsInCollectionContext(properties))
				{
					values = values.Where(v => SupportsCollectionVariables(v));
				} else
				{
					values = values.Where(v => SupportsNonCollectionVariables(v));
				}

				List<ValuesItem> result = values.Select(v => new ValuesItem(v, GetControlTypeDescription(v))).ToList();
				// Sorted by description, ignoring case, so the list is alphabetical by shown text
				// rather than in enum order.
				result.Sort((v1, v2) => string.Compare(v1.Name, v2.Name, StringComparison.InvariantCultureIgnoreCase));
				return result;
			}
			#endregion
		}
		#endregion

		#region ControlTypeDefaultResolver
		private class ControlTypeDefaultResolver : IDefaultResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			public ControlTypeDefaultResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region IDefaultResolver members
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Collections default to EditLanviRa and scalars to Edit, so each default is in
				// the list GetValues offers for that context.
				if (proxy.IsInCollectionContext(properties))
				{
					value = LanviRaControlType_Enum.EditLanviRa;
				}
				else
				{
					value = LanviRaControlType_Enum.Edit;
				}

				return true;
			}

			public string[] GetDependencies()
			{
				// No dependencies are declared, although the chosen default varies with the
				// proxy's collection check.
				return new string[] { };
			}
			#endregion
		}
		#endregion
	}
}
