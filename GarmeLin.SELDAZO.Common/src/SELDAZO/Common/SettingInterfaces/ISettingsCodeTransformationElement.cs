/*
 * One code transformation entry, made of a slot string and an ApplyParts string.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsCodeTransformationElement
	{
		string Slot { get; }
		string ApplyParts { get; }
	}
}
