/*
 * Defines designer properties for a control. Each class is a Property with a name, a category, a
 * default value and a visibility resolver, and many expose one shared Instance built by a
 * non-public constructor. Visibility is decided per property bag from the control type property;
 * for the hour and minute settings it also depends on whether the proxy reports a DATETIME
 * based-on type. Values resolvers translate between enum values and the display names offered in
 * lists. The split date picker strings are checked later by SplitDatepickerValidationHelper.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Shows a property only when the control type is SplitDatepickerLanviRa, and names the control
	/// type as the one property it reads. IsVisible is virtual so that the datetime variant can add
	/// a condition.
	/// </summary>
	internal class VisibleIfSplitDatepickerResolver : IVisibleResolver
	{
		#region IVisibleResolver Members

		public string[] GetDependencies()
		{
			return new string[] { ControlTypeProperty.PropertyName };
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			var controlType = properties.GetPropertyValue<LanviRaControlType_Enum>(ControlTypeProperty.PropertyName);
			return controlType == LanviRaControlType_Enum.SplitDatepickerLanviRa;
		}

		#endregion
	}

	public class MinimumDateExpressionProperty : Property<string>
	{
		public const string PropertyName = "MinimumDateExpression";

		/// <summary>
		/// Starts empty. When the field control type is ComboBox, SplitDatepickerValidationHelper
		/// rejects an empty or whitespace value, so the user must then fill it in.
		/// </summary>
		protected MinimumDateExpressionProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = string.Empty;
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}
		public static readonly MinimumDateExpressionProperty Instance = new MinimumDateExpressionProperty();
	}

	public class MaximumDateExpressionProperty : Property<string>
	{
		public const string PropertyName = "MaximumDateExpression";

		protected MaximumDateExpressionProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = string.Empty;
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}
		public static readonly MaximumDateExpressionProperty Instance = new MaximumDateExpressionProperty();
	}

	public class DayInviteMessageProperty : Property<string>
	{
		public const string PropertyName = "DayInviteMessage";

		protected DayInviteMessageProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "K2BT_Day";
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}
		public static readonly DayInviteMessageProperty Instance = new DayInviteMessageProperty();
	}

	public class MonthInviteMessageProperty : Property<string>
	{
		public const string PropertyName = "MonthInviteMessage";

		protected MonthInviteMessageProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "K2BT_Month";
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}
		public static readonly MonthInviteMessageProperty Instance = new MonthInviteMessageProperty();
	}

	public class YearInviteMessageProperty : Property<string>
	{
		public const string PropertyName = "YearInviteMessage";

		protected YearInviteMessageProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "K2BT_Year";
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}
		public static readonly YearInviteMessageProperty Instance = new YearInviteMessageProperty();
	}
	
	/// <summary>
	/// Abstract with no Instance: a derived class supplies the proxy, which the visibility resolver
	/// needs to inspect the based-on type.
	/// </summary>
	public abstract class HourInviteMessageProperty : Property<string>
	{
		public const string PropertyName = "HourInviteMessage";

		protected HourInviteMessageProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "K2BT_Hour";
			this.VisibleResolver = new VisibleIfSplitDatepickerAndDatetimeResolver(proxy);
		}
	}

	/// <summary>
	/// Adds a second condition to the split date picker check: the control must be based on a
	/// DATETIME type. Used by the hour and minute settings.
	/// </summary>
	internal class VisibleIfSplitDatepickerAndDatetimeResolver : VisibleIfSplitDatepickerResolver
	{
		private readonly IControlInfoResolverProxy proxy;

		public VisibleIfSplitDatepickerAndDatetimeResolver(IControlInfoResolverProxy proxy)
		{
			this.proxy = proxy;
		}

		public override bool IsVisible(IPropertyBag properties)
		{
			// The control type test runs first and && short-circuits, so the proxy is consulted
			// only for split date pickers. Any based-on type other than DATETIME hides the
			// property.
			return base.IsVisible(properties) && proxy.GetBasedOn(properties).Type == eDBType.DATETIME;
		}
	}

	public abstract class MinuteInviteMessageProperty : Property<string>
	{
		public const string PropertyName = "MinuteInviteMessage";

		protected MinuteInviteMessageProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "K2BT_Minute";
			this.VisibleResolver = new VisibleIfSplitDatepickerAndDatetimeResolver(proxy);
		}
	}

	public class ShowMonthAsProperty : Property<ShowMonthAs>
	{
		public const string PropertyName = "ShowMonthAs";

		protected ShowMonthAsProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = ShowMonthAs.Name;
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}

		public static readonly ShowMonthAsProperty Instance = new ShowMonthAsProperty();
	}

	public class FieldControlTypeProperty : Property<FieldControlType>
	{
		public const string PropertyName = "FieldControlType";

		protected FieldControlTypeProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			// ComboBox is the default, so the minimum and maximum date expressions are required by
			// SplitDatepickerValidationHelper until another field control type is chosen.
			this.DefaultValue = FieldControlType.ComboBox;
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}

		public static readonly FieldControlTypeProperty Instance = new FieldControlTypeProperty();
	}

	public class DateFieldOrderProperty : Property<DateFieldOrder>
	{
		public const string PropertyName = "DateFieldOrder";

		protected DateFieldOrderProperty()
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = DateFieldOrder.Default;
			this.VisibleResolver = new VisibleIfSplitDatepickerResolver();
		}

		/// <summary>
		/// Returns the DescriptionAttribute text of an enum member through reflection. The value
		/// must be a named member that carries that attribute; otherwise a lookup or the [0] index
		/// throws instead of returning null.
		/// </summary>
		public static string GetDateFieldOrderDescription(DateFieldOrder v)
		{
			DescriptionAttribute attribute = typeof(DateFieldOrder).GetMember(typeof(DateFieldOrder).GetEnumName(v))[0].GetCustomAttributes(typeof(DescriptionAttribute), false)[0] as DescriptionAttribute;
			return attribute.Description;
		}

		public static readonly DateFieldOrderProperty Instance = new DateFieldOrderProperty();

		/// <summary>
		/// Lists DateFieldOrder values by their descriptions, so the description text, not the enum
		/// name, is what is shown and parsed back.
		/// </summary>
		internal class LocalValuesResolver : IValuesResolver
		{
			internal LocalValuesResolver()
			{
			}

			#region IValuesResolver Members

			public string GetNameFromValue(object value)
			{
				return GetDateFieldOrderDescription((DateFieldOrder)value);
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Scans all members for an exact, case-sensitive description match. First throws
			/// InvalidOperationException when no description matches the name.
			/// </summary>
			public object GetValueFromName(string name)
			{
				return (from v in Enum.GetValues(typeof(DateFieldOrder)).OfType<DateFieldOrder>()
					where GetDateFieldOrderDescription(v) == name
					select v).First();
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Builds one item per member, then sorts by display name ignoring case under
				// invariant rules, so the list follows description order rather than declaration
				// order.
				List<ValuesItem> list = (from v in Enum.GetValues(typeof(DateFieldOrder)).OfType<DateFieldOrder>()
					select new ValuesItem(v, GetDateFieldOrderDescription(v))).ToList();
				list.Sort((ValuesItem v1, ValuesItem v2) => string.Compare(v1.Name, v2.Name, StringComparison.InvariantCultureIgnoreCase));
				return list;
			}

			#endregion
		}
	}

	public class HourFormatProperty : Property<HourFormat>
	{
		public const string PropertyName = "HourFormat";

		protected HourFormatProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = HourFormat._24H;
			this.VisibleResolver = new VisibleIfSplitDatepickerAndDatetimeResolver(proxy);
		}

		public static string GetHourFormatDescription(HourFormat v)
		{
			DescriptionAttribute attribute = typeof(HourFormat).GetMember(typeof(HourFormat).GetEnumName(v))[0].GetCustomAttributes(typeof(DescriptionAttribute), false)[0] as DescriptionAttribute;
			return attribute.Description;
		}

		/// <summary>
		/// Maps a format to fixed text, e.g. AMPM gives "AM/PM" and _24H gives "24H"; any other
		/// value gives null.
		/// </summary>
		internal static string GetHourFormatString(HourFormat hourFormat)
		{
			switch (hourFormat)
			{
				case HourFormat.AMPM: return "AM/PM";
				case HourFormat._24H: return "24H";
				default: return null;
			}
		}

		/// <summary>
		/// Works like the DateFieldOrder resolver: description text for display, a case-insensitive
		/// sort, and First throwing on an unknown name.
		/// </summary>
		internal class LocalValuesResolver : IValuesResolver
		{
			internal LocalValuesResolver()
			{
			}

			#region IValuesResolver Members

			public string GetNameFromValue(object value)
			{
				return GetHourFormatDescription((HourFormat)value);
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				return (from v in Enum.GetValues(typeof(HourFormat)).OfType<HourFormat>()
						where GetHourFormatDescription(v) == name
						select v).First();
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				List<ValuesItem> list = (from v in Enum.GetValues(typeof(HourFormat)).OfType<HourFormat>()
							 select new ValuesItem(v, GetHourFormatDescription(v))).ToList();
				list.Sort((ValuesItem v1, ValuesItem v2) => string.Compare(v1.Name, v2.Name, StringComparison.InvariantCultureIgnoreCase));
				return list;
			}

			#endregion
		}
	}

	/// <summary>
	/// The hour and minute settings are stored as strings and parsed only during validation:
	/// StartHour and EndHour must be 0 to 23, and MinuteStep must be 1 to 59. The defaults "0",
	/// "23" and "1" fall inside those ranges.
	/// </summary>
	public class StartHourProperty : Property<string>
	{
		public const string PropertyName = "StartHour";

		protected StartHourProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "0";
			this.VisibleResolver = new VisibleIfSplitDatepickerAndDatetimeResolver(proxy);
		}
	}

	/// <summary>
	/// Defaults to "23", the upper end of the accepted 0 to 23 range.
	/// </summary>
	public class EndHourProperty : Property<string>
	{
		public const string PropertyName = "EndHour";

		protected EndHourProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "23";
			this.VisibleResolver = new VisibleIfSplitDatepickerAndDatetimeResolver(proxy);
		}
	}

	/// <summary>
	/// Defaults to "1", the smallest step validation accepts.
	/// </summary>
	public class MinuteStepProperty : Property<string>
	{
		public const string PropertyName = "MinuteStep";

		protected MinuteStepProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName, PropertyName)
		{
			this.Category = "item\\Split date picker";
			this.DefaultValue = "1";
			this.VisibleResolver = new VisibleIfSplitDatepickerAndDatetimeResolver(proxy);
		}
	}

	public class SuggestMaxItemsProperty : Property<int>
	{
		private const string PropertyName = "SuggestMaxItems";

		protected SuggestMaxItemsProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName)
		{
			this.Category = "item\\Suggest";
			this.Description = "Maximum number of records used in suggest.";
			this.DefaultValue = 5;
			this.VisibleResolver = new SuggestMaxItemsVisibleResolver(proxy);
		}

		private class SuggestMaxItemsVisibleResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region IVisibleResolver Members

			public string[] GetDependencies()
			{
				return new string[] { SuggestProperty.PropertyName, ControlTypeProperty.PropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				Suggest_Enum suggestValue = properties.GetPropertyValue<Suggest_Enum>(SuggestProperty.PropertyName);
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>(ControlTypeProperty.PropertyName);
				// && binds tighter than ||, so this reads as (Suggest not No and control Edit) or
				// control SuggestLanviRa. For example, an Edit control with Suggest No hides it,
				// while a SuggestLanviRa control shows it whatever Suggest holds.
				return suggestValue != Suggest_Enum.No && controlType == LanviRaControlType_Enum.Edit ||
						controlType == LanviRaControlType_Enum.SuggestLanviRa;
			}

			#endregion
		}
	}

	public class SuggestProperty : Property<Suggest_Enum>
	{
		public const string PropertyName = "Suggest";

		/// <summary>
		/// Unlike most properties here, the constructor is public. The display names come from the
		/// private values resolver below rather than from the enum names.
		/// </summary>
		public SuggestProperty(IControlInfoResolverProxy proxy)
			: base(PropertyName)
		{
			this.Description = "Use suggest (for edit controls only).";
			this.DefaultValue = Suggest_Enum.No;
			this.VisibleResolver = new SuggestPropertyVisibleResolver(proxy);
			this.ValuesResolver = new SuggestPropertyValuesResolver();
		}

		/// <summary>
		/// Offers Suggest only for Edit controls, which matches the first half of the
		/// SuggestMaxItems condition.
		/// </summary>
		private class SuggestPropertyVisibleResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region IVisibleResolver Members

			public string[] GetDependencies()
			{
				return new string[] { ControlTypeProperty.PropertyName };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>(ControlTypeProperty.PropertyName);
				return controlType == LanviRaControlType_Enum.Edit;
			}

			#endregion
		}

		private class SuggestPropertyValuesResolver : IValuesResolver
		{
			private const string No_Description = "No";
			private const string Incremental_Description = "Incremental";
			private const string OnRequest_Description = "On Request";

			#region IValuesResolver Members

			public string GetNameFromValue(object value)
			{
				// The as conversion yields null for null input or for any boxed value that is not
				// a Suggest_Enum, and such input returns null.
				Suggest_Enum? suggestEnumValue = value as Suggest_Enum?;
				if (suggestEnumValue != null)
				{
					switch (suggestEnumValue.Value)
					{
						case Suggest_Enum.No: return No_Description;
						case Suggest_Enum.Incremental: return Incremental_Description;
						case Suggest_Enum.OnRequest: return OnRequest_Description;
					}
				}

				return null;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Matches the three description constants exactly and case-sensitively. Any other name
			/// returns null rather than throwing.
			/// </summary>
			public object GetValueFromName(string name)
			{
				switch (name)
				{
					case No_Description: return Suggest_Enum.No;
					case Incremental_Description: return Suggest_Enum.Incremental;
					case OnRequest_Description: return Suggest_Enum.OnRequest;
				}
				return null;
			}

			/// <summary>
			/// Yields the three values lazily in the fixed order No, Incremental, On Request,
			/// without sorting.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(Suggest_Enum.No, No_Description);
				yield return new ValuesItem(Suggest_Enum.Incremental, Incremental_Description);
				yield return new ValuesItem(Suggest_Enum.OnRequest, OnRequest_Description);
			}

			#endregion
		}
	}

	/// <summary>
	/// The switch values start empty and are shown only for Switch controls. With a private
	/// constructor and a get-only Instance, this is the only instance.
	/// </summary>
	public class SwitchCheckedValueProperty : Property<string>
	{
		public const string PropertyName = "SwitchCheckedValue";

		private SwitchCheckedValueProperty()
			: base(PropertyName)
		{
			this.Category = "item\\Check Box";
			this.DefaultValue = string.Empty;
			this.VisibleResolver = new SwitchPropertiesVisibleResolver();
		}

		public static SwitchCheckedValueProperty Instance { get; } = new SwitchCheckedValueProperty();
	}

	public class SwitchUncheckedValueProperty : Property<string>
	{
		public const string PropertyName = "SwitchUncheckedValue";

		private SwitchUncheckedValueProperty()
			: base(PropertyName)
		{
			this.Category = "item\\Check Box";
			this.DefaultValue = string.Empty;
			this.VisibleResolver = new SwitchPropertiesVisibleResolver();
		}

		public static SwitchUncheckedValueProperty Instance { get; } = new SwitchUncheckedValueProperty();
	}

	/// <summary>
	/// Shows the switch checked and unchecked values only when the control type is Switch. Each
	/// switch property creates its own resolver.
	/// </summary>
	internal class SwitchPropertiesVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { ControlTypeProperty.PropertyName };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>(ControlTypeProperty.PropertyName);
			return controlType == LanviRaControlType_Enum.Switch;
		}
	}
}
