// The instance elements that have a theme of their own in the settings (work with, entity manager,
// sub work with, general, parallel transaction, transaction; GarroTixInstance.GetObjectTheme stops its walk up the
// element tree at them) declare IGetSettingsThemeElement, and IGetRelatedTransactionElement extends it; none of
// them shares a member through it, so it only marks them.
namespace GarmeLin.GarroTix
{
	public interface IGetSettingsThemeElement
	{
	}
}
