/*
 * A singleton string setting, empty by default, in the check box category and visible only when
 * ControlType is CheckBox. Unlike CheckedValue and UncheckValue it sets no validity rule, so it
 * may stay empty.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class ControlTitleProperty : Property<string>
	{
		#region PropertyName
		public const string PropertyName = "ControlTitle";
		#endregion

		#region Constructors
		private ControlTitleProperty() : base(PropertyName)
		{
			Category = @"item\Check Box";
			DefaultValue = string.Empty;

			VisibleResolver = new CheckboxPropertiesVisibleResolver();
		}
		#endregion

		#region Properties
		public static ControlTitleProperty Instance { get; } = new ControlTitleProperty();
		#endregion
	}
}
