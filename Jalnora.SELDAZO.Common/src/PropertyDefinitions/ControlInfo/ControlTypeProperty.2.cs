/*
 * Defines the control type property and the rules for which control types a variable may use. Each
 * enum member's DescriptionAttribute text serves as its display name, and
 * GetControlTypeDescription reads that text by reflection. ControlTypeValuesResolver lists the
 * members allowed by whether the variable is in a collection context, sorts them by that text, and
 * maps text back to a member. ControlTypeDefaultResolver picks the starting type from the same
 * context check.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract partial class ControlTypeProperty : Property<LanviRaControlType_Enum>
	{
		public static bool SupportsCollectionVariables(LanviRaControlType_Enum value)
		{
			return controlsSupportingCollections.Contains(value);
		}

		public static bool SupportsNonCollectionVariables(LanviRaControlType_Enum value)
		{
			// Every control type except EditLanviRa can be used for a single, non-collection
			// variable.
			return value != LanviRaControlType_Enum.EditLanviRa;
		}

		/// <summary>
		/// A member counts as a user control when its numeric value exceeds 100. For example, a
		/// value of 101 does and 100 does not.
		/// </summary>
		public static bool IsUserControl(LanviRaControlType_Enum value)
		{
			int intVal = (int)value;
			return intVal > 100;
		}

		/// <summary>
		/// Looks up the enum field named after v and returns its DescriptionAttribute text. v must
		/// be a named member that carries this attribute; otherwise the lookup or the [0] indexing
		/// throws.
		/// </summary>
		public static string GetControlTypeDescription(LanviRaControlType_Enum v)
		{
			var field = typeof(LanviRaControlType_Enum).GetMember(typeof(LanviRaControlType_Enum).GetEnumName(v));
			var attribute = field[0].GetCustomAttributes(typeof(DescriptionAttribute), false)[0] as DescriptionAttribute;
			return attribute.Description;
		}

		public override LanviRaControlType_Enum DefaultValue
		{
			get
			{
				return LanviRaControlType_Enum.Edit;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}

		internal class ControlTypeValuesResolver : IValuesResolver
		{
			private IControlInfoResolverProxy proxy;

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
				// Works as the reverse of GetNameFromValue. It scans members in enum order and
				// returns the first whose description equals name exactly, so First throws when no
				// description matches.
				return Enum.GetValues(typeof(LanviRaControlType_Enum)).OfType<LanviRaControlType_Enum>().First(v => GetControlTypeDescription(v) == name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				var values = Enum.GetValues(typeof(LanviRaControlType_Enum)).OfType<LanviRaControlType_Enum>();

				// Collection contexts keep only the types in controlsSupportingCollections. Other
				// contexts keep every type except EditLanviRa.
				if ((this.proxy as IControlInfoResolverProxy).IsInCollectionContext(properties))
				{
					values = values.Where(v => SupportsCollectionVariables(v));
				}
				else
				{
					values = values.Where(v => SupportsNonCollectionVariables(v));
				}

				List<ValuesItem> list = values.Select(v => new ValuesItem(v, GetControlTypeDescription(v))).ToList();

				// Sorts by displayed description using an invariant, case-insensitive comparison,
				// so the list does not follow the enum's numeric order.
				list.Sort((v1, v2) => string.Compare(v1.Name, v2.Name, StringComparison.InvariantCultureIgnoreCase));

				return list;

			}

			internal ControlTypeValuesResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}
		}

		/// <summary>
		/// Supplies the starting control type: EditLanviRa for an ItemDefinition or a collection
		/// context, otherwise Edit.
		/// </summary>
		private class ControlTypeDefaultResolver : IDefaultResolver
		{
			private IControlInfoResolverProxy proxy;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{

				if (this.proxy.Variable is ItemDefinition)
				{
					value = LanviRaControlType_Enum.EditLanviRa;
				}
				else
				{
					if ((this.proxy as IControlInfoResolverProxy).IsInCollectionContext(properties))
					{
						value = LanviRaControlType_Enum.EditLanviRa;
					}
					else
					{
						value = LanviRaControlType_Enum.Edit;
					}
				}
				// Always returns true, so a default is supplied in every case. Choosing Edit
				// outside collections agrees with GetValues, where EditLanviRa is the one type
				// excluded in that context.
				return true;
			}

			public string[] GetDependencies()
			{
				return new string[0];
			}

			public ControlTypeDefaultResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}
		}
	}
}
