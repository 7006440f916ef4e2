/*
 * Choice between ComboBox and Suggest for the FieldControlType setting; ComboBox is 0.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public enum FieldControlType
	{
		ComboBox,
		Suggest
	}
}
