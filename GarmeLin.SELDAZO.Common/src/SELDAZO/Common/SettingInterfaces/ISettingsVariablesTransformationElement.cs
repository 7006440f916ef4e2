/*
 * Variable transformation that is identified only by its read-only Name.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsVariablesTransformationElement
	{
		string Name { get; }
	}
}
