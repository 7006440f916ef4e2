/*
 * Defines a settable values property of type CT_GXTXVAL_type whose default is null, so it holds
 * nothing until set. Its nested resolver decides visibility from ControlType alone and shows the
 * property only for ComboBox, ListBox and RadioButton controls.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class ControlInfoValuesProperty : Property<CT_GXTXVAL_type>
	{
		/// <summary>
		/// Filled once by the static constructor. IsVisible checks membership in this array, so
		/// adding a control type here makes the property appear for that control.
		/// </summary>
		private static LanviRaControlType_Enum[] SupportedControlTypes;

		static ControlInfoValuesProperty()
		{
			SupportedControlTypes = new LanviRaControlType_Enum[] { LanviRaControlType_Enum.ComboBox, LanviRaControlType_Enum.ListBox, LanviRaControlType_Enum.RadioButton };
		}

		public override CT_GXTXVAL_type DefaultValue
		{
			get
			{
				return null;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}

		private class ControlInfoValuesPropertyResolver : IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;

			public string[] GetDependencies()
			{
				return new string[] { "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return SupportedControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType"));
			}

			public ControlInfoValuesPropertyResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}
		}
	}
}
