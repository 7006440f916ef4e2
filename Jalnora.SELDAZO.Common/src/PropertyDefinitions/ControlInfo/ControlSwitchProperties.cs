/*
 * Defines the On and Off text properties of a switch control. An abstract base sets each
 * property's name, description, default, category and visibility. Two abstract subclasses bind the
 * OnText/"ON" and OffText/"OFF" constants to that base. Each instance gets its own
 * SwitchPropertyVisibleResolver. That resolver shows the property only while the bag's ControlType
 * value is Switch, and lists ControlType as its single dependency.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ControlSwitchPropertyBaseClass : Property<string>
	{
		public const string OnTextProperty = "OnText";
		public const string OffTextProperty = "OffText";
		public const string OnTextDescription = "On Text";
		public const string OffTextDescription = "Off Text";
		public const string OnTextDefaultValue = "ON";
		public const string OffTextDefaultValue = "OFF";

		protected ControlSwitchPropertyBaseClass(string name, string description, string defaultValue)
			: base(name, description)
		{
			// A new resolver per property; it has no fields, so every instance behaves the same.
			VisibleResolver = new SwitchPropertyVisibleResolver();
			Category = "item\\Switch";
			DefaultValue = defaultValue;
		}
	}

	public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
	{
		protected SwitchOnProperty() : base(OnTextProperty, OnTextDescription, OnTextDefaultValue)
		{

		}
	}

	public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
	{
		protected SwitchOffProperty() : base(OffTextProperty, OffTextDescription, OffTextDefaultValue)
		{

		}
	}

	public class SwitchPropertyVisibleResolver : IVisibleResolver
	{
		protected string GetControlTypePropertyName()
		{
			return "ControlType";
		}
		protected LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
		}

		public virtual string[] GetDependencies()
		{
			// Returns the same name GetControlType reads, so the declared dependency stays in step
			// with the value IsVisible checks.
			return new[] { GetControlTypePropertyName() };
		}
		public virtual bool IsVisible(IPropertyBag properties)
		{
			return GetControlType(properties) == LanviRaControlType_Enum.Switch;
		}
	}
}
