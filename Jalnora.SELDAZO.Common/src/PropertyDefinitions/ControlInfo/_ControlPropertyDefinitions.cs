using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Types;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.WorkWithDevices;
using LanviRa.Utils;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo { 

	/// <summary>
	/// Operator used by the autocomplete text box control do filter
	/// </summary>
	[AllowChanges(false)]
	[VisibleZero]
	[RuleType("DefaultValue", ((RuleType.StrongType.IsWebObject | RuleType.StrongType.IsWeb) | RuleType.StrongType.IsWorkStation), DefaultValue=FilterOperator_Enum.Contains)]
	[ValuesResolver(typeof(FilterOperatorProperty.FilterOperatorValuesResolver))]
	[VisibleResolver(typeof(FilterOperatorProperty.FilterOperatorVisibleResolver))]
	public partial class FilterOperatorProperty : Property<FilterOperator_Enum> {}
	/// <summary>
	/// Specifies the display variant for the text box.
	/// Edit. Produces a standard text box.
	/// Multiline. Produces a multiline text box. This option is not supported in New Style mode.
	/// Combo Box. Produces a combo box from which the user can directly enter a value to set in the text box, or select from a list of predefined values (in GeneXus are defined with SET Property and VALUES Property) ​​or System values (Days, Months, Years, Hours, Minutes, Seconds, hours Minutes).
	/// Radio button. Produces a group of radio buttons from which the user can select the value to be set in the text box. Predefined values ​​(SET Property and VALUES Property ) or System values (Day, Month, Year, Hours, Minutes, Seconds, hours Minutes).
	/// Check box. Produces a check box type control (single selection) that can only take 2 values ​​(True-False) (table level attribute TYPE must be Boolean or Numeric). Can be used with data types Numeric, Character or Boolean.
	/// Slider. Produces the attribute slider type control.
	/// </summary>
	[AllowChanges(false)]
	[VisibleZero]
	[RuleType(((RuleType.StrongType.IsWebObject | RuleType.StrongType.IsWeb) | RuleType.StrongType.IsWorkStation))]
	[RuleType("DefaultValue", ((RuleType.StrongType.IsWebObject | RuleType.StrongType.IsWeb) | RuleType.StrongType.IsWorkStation), DefaultValue=InputType_Enum.Edit)]
	[VisibleResolver(typeof(InputTypeProperty.InputTypeVisibleResolver))]
	public partial class InputTypeProperty : Property<InputType_Enum> {}
	/// <summary>
	/// Texbox orientation.
	/// </summary>
	[AllowChanges(false)]
	[VisibleZero]
	[RuleType("DefaultValue", ((RuleType.StrongType.IsWebObject | RuleType.StrongType.IsWeb) | RuleType.StrongType.IsWorkStation), DefaultValue=RadioDirection_Enum.Vertical)]
	public class RadioDirectionProperty : Property<RadioDirection_Enum> {
		
		private static RadioDirectionProperty _instance;
		
		/// <summary>
		/// The static constructor builds the single shared instance before Instance is first read.
		/// </summary>
		static RadioDirectionProperty() 
		{
			_instance = new RadioDirectionProperty();
		}
		
		public static RadioDirectionProperty Instance
		{
			get
			{
				return _instance;
			}
		}
	}
	/// <summary>
	/// Specifies the maximum number of items to be displayed on the suggest control
	/// </summary>
	[AllowChanges(false)]
	[VisibleZero]
	[RuleType(((RuleType.StrongType.IsWebObject | RuleType.StrongType.IsWeb) | RuleType.StrongType.IsWorkStation))]
	[VisibleResolver(typeof(SuggestMaxItemsProperty.SuggestMaxItemsVisibleResolver))]
	public class SuggestMaxItemsProperty : Property<int> {
		/// <summary>
		/// Its visibility rule is the same as the one used for the filter operator. Keep the two in
		/// step so the operator and the item limit appear together.
		/// </summary>
		private class SuggestMaxItemsVisibleResolver : IVisibleResolver, IResolver
		{
			private IControlInfoResolverProxy proxy;

			// Methods
			public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			/// <summary>
			/// The dependencies are the same as in the filter operator resolver, listed in a
			/// different order. The order does not affect the result.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "Suggest", "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				Suggest_Enum propertyValue = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum enum3 = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				// Visible when the control is Edit and Suggest is not None, or when the control is
				// SuggestLanviRa. For example, Edit with Suggest set to None hides the
				// property, while SuggestLanviRa with Suggest set to None shows it.
				return (((propertyValue != Suggest_Enum.None) && (enum3 == LanviRaControlType_Enum.Edit)) || (enum3 == LanviRaControlType_Enum.SuggestLanviRa));
			}
		}
	}
}
