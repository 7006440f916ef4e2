// Written for a gap: the instance elements that have a theme of their own in the settings (work with, entity manager,
// sub work with, general, parallel transaction, transaction; GarroTixInstance.GetObjectTheme stops its walk up the
// element tree at them) declare IGetSettingsThemeElement, and IGetRelatedTransactionElement extends it; no file
// declares it and none of them shares a member through it, so it marks them.
namespace GarmeLin.GarroTix
{
	public interface IGetSettingsThemeElement
	{
	}
}
