/*
 * Web form transformation made of a tag, a tag id and HTML replacement code.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsWebFormTransformationElement
	{
		string Tag { get; }
		string TagId { get; }
		string HTMLReplaceCode { get; }
	}
}
