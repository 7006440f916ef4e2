/*
 * Describes the "Values" property, a list of fixed items typed as CT_GXTXVAL_type. It is shown
 * only when the control type is a static combo box, list box or radio button, and the nested
 * resolver checks the current ControlType against SupportedControlTypes.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class ControlInfoValuesProperty : Property<CT_GXTXVAL_type>
	{
		#region PropertyName
		public const string PropertyName = "Values";
		#endregion

		#region Constructors
		public ControlInfoValuesProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
		{
			VisibleResolver = new ControlInfoValuesPropertyResolver(proxy);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Only the static list controls are listed here; dynamic variants such as DynamicComboBox
		/// are absent, so Values stays hidden for them.
		/// </summary>
		public static readonly LanviRaControlType_Enum[] SupportedControlTypes = new LanviRaControlType_Enum[]
		{
			LanviRaControlType_Enum.ComboBox,
			LanviRaControlType_Enum.ListBox,
			LanviRaControlType_Enum.RadioButton,
		};
		#endregion

		#region ControlInfoValuesPropertyResolver
		private class ControlInfoValuesPropertyResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			public ControlInfoValuesPropertyResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// The single dependency matches the only property that IsVisible reads.
				return new[] { "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return SupportedControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType"));
			}
		}
		#endregion
	}
}
