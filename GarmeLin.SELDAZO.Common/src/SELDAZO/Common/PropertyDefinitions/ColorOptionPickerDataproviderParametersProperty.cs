/*
 * Provides one shared instance of the color option picker data provider parameters property,
 * constructed without passing any resolver to the base type.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	[ExcludeFromCodeCoverage]
	public class ColorOptionPickerDataproviderParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ColorOptionPickerDataproviderParametersProperty
	{
		/// <summary>
		/// Public, so further instances can be created besides Instance.
		/// </summary>
		public ColorOptionPickerDataproviderParametersProperty()
		 {}

		/// <summary>
		/// Gets the one and only <see cref="ColorOptionPickerDataproviderParametersProperty"/> instance.
		/// </summary>
		public new static ColorOptionPickerDataproviderParametersProperty Instance { get; } = new ColorOptionPickerDataproviderParametersProperty();
	}
}
