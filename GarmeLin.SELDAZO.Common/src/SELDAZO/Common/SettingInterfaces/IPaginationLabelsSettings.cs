/*
 * Read-only pagination label strings, plus a flag that selects the deprecated translation scheme.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface IPaginationLabelsSettings
	{
		bool UseDeprecatedTranslationScheme{get;}
		string Page{get;}
		string Of{get;}
	}
}
