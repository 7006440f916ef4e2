/*
 * A singleton string setting for the value stored when a check box is unchecked, empty by default.
 * It shares the check box visibility and validity resolvers with CheckedValueProperty. This file
 * also defines that visibility resolver, which ControlTitleProperty uses too.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class UncheckValueProperty : Property<string>
	{
		#region PropertyName
		public const string PropertyName = "UncheckValue";
		#endregion

		#region Constructors
		private UncheckValueProperty() : base(PropertyName)
		{
			Category = @"item\Check Box";
			DefaultValue = string.Empty;

			VisibleResolver = new CheckboxPropertiesVisibleResolver();
			ValidResolver = new CheckboxPropertiesValidResolver();
		}
		#endregion

		#region Properties
		public static UncheckValueProperty Instance { get; } = new UncheckValueProperty();
		#endregion
	}

	#region CheckboxPropertiesVisibleResolver
	class CheckboxPropertiesVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "ControlType" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// True only for CheckBox, so all three check box settings hide together when the type
			// changes.
			return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.CheckBox;
		}
	}
    #endregion
}
