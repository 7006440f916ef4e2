/*
 * Defines the toggle style setting of a control and when it is shown: the property creates its own
 * resolver, which reads the control type from the property bag and compares it with the toggle
 * type each time that value changes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.Common.Types;
using static Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Toggle style defaults to MediumChip and is shown only for the LanviRa toggle control type.
	/// </summary>
	public abstract class ToggleStyleProperty : Property<ToggleStyle>
	{
		internal static readonly string PropertyName = "ToggleStyle";

		/// <summary>
		/// Each instance gets its own resolver, so no resolver is shared between properties.
		/// </summary>
		protected ToggleStyleProperty() : base(PropertyName, PropertyName)
		{
			DefaultValue = ToggleStyle.MediumChip;
			Category = "item\\Toggle LanviRa";
			VisibleResolver = new ToggleStylePropertyVisibleResolver();
		}
	}

	/// <summary>
	/// This dependency list must stay in step with the property name that GetControlType reads.
	/// </summary>
	public class ToggleStylePropertyVisibleResolver : IVisibleResolver
	{
		/// <summary>
		/// Virtual, so a subclass can read the control type under another name; GetControlType and
		/// GetDependencies both call this method, so one override moves both.
		/// </summary>
		protected virtual string GetControlTypePropertyName()
		{
			return "ControlType";
		}
		protected virtual LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
		}

		public virtual string[] GetDependencies()
		{
			return new[] { GetControlTypePropertyName() };
		}
		public virtual bool IsVisible(IPropertyBag properties)
		{
			// Any control type other than the toggle hides the setting.
			return GetControlType(properties) == LanviRaControlType_Enum.ToggleLanviRa;
		}
	}
}
