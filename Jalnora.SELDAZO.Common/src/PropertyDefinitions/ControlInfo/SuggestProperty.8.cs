/*
 * Defines the Suggest property with three choices, each shown under a fixed display name, and
 * shows it only for edit controls. The constructor attaches a values resolver that lists the
 * choices and converts between enum values and display names. It also attaches a visibility
 * resolver that reads the bag's ControlType.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestProperty : Property<Suggest_Enum>
	{
		#pragma warning restore 1591
		public SuggestProperty()
		{
			this.ValuesResolver = new SuggestPropertyValuesResolver();
			this.VisibleResolver = new SuggestPropertyVisibleResolver(null);
		}
		#pragma warning disable 1591

		private class SuggestPropertyValuesResolver : IValuesResolver
		{
			#region IResolver members

			/// <summary>
			/// Returns false, so the listed values are offered as exclusive choices.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}
			#endregion

			#region IValuesResolver members

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(Suggest_Enum.Never, "No");
				yield return new ValuesItem(Suggest_Enum.Incremental, "Incremental");
				yield return new ValuesItem(Suggest_Enum.OnRequest, "On Request");
			}

			/// <summary>
			/// Null or any non-Suggest_Enum value gives null, and so does a Suggest_Enum outside
			/// the three listed members.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				if (!(value is Suggest_Enum?) && !(value is Suggest_Enum))
					return null;

				Suggest_Enum code = (Suggest_Enum)value;

				switch (code)
				{
					case Suggest_Enum.Never:
						return "No";
					case Suggest_Enum.OnRequest:
						return "On Request";
					case Suggest_Enum.Incremental:
						return "Incremental";
					default:
						return null;
				}
			}

			/// <summary>
			/// Reverses GetNameFromValue with exact, case-sensitive matching, so "no" or "On
			/// request" gives null.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "No")
					return Suggest_Enum.Never;

				if (name == "On Request")
					return Suggest_Enum.OnRequest;

				if (name == "Incremental")
					return Suggest_Enum.Incremental;

				return null;
			}
			#endregion

		}

		private class SuggestPropertyVisibleResolver : IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			/// <summary>
			/// Lists ControlType, the only property that IsVisible reads.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				// For example, ControlType Edit makes the property visible, and any other control
				// type hides it.
				return (controlType == LanviRaControlType_Enum.Edit);
			}
		}
	}
}
