/*
 * Provides one shared instance of the color option picker data provider property, built through
 * the base type's parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	[ExcludeFromCodeCoverage]
	public class ColorOptionPickerDataproviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ColorOptionPickerDataproviderProperty
	{
		/// <summary>
		/// Public, so callers may create further instances besides Instance.
		/// </summary>
		public ColorOptionPickerDataproviderProperty()
		 {}

		/// <summary>
		/// Gets the one and only <see cref="ColorOptionPickerDataproviderProperty"/> instance.
		/// </summary>
		public new static ColorOptionPickerDataproviderProperty Instance { get; } = new ColorOptionPickerDataproviderProperty();
	}
}
