// Written for part 009 (no file held it): the pattern's view of the entity manager web panel (its parts, as
// GarroTixWebPanelTemplate writes them from the entity manager's helper, EntityManagerObject): the Start event sets up the
// items, the panel's line separators and pop-up, then the components.
namespace GarmeLin.GarroTix.Templates
{
	public class EntityManagerTemplate : GarroTixWebPanelTemplate
	{
		protected override string StartCode(WebObject helper) =>
			helper.ItemsStartCode() + ((EntityManagerObject)helper).GetInitializationCode() + ((EntityManagerObject)helper).EntityManagerElement.GetStartEventInitializationCode();
	}
}
