// Written for part 009 (no file held it): the pattern's view of the work with web panel (its parts, as
// GarroTixWebPanelTemplate writes them from the work with's helper, WorkWithObject): the Start event sets up the items,
// then the filters, grid and actions.
namespace GarmeLin.GarroTix.Templates
{
	public class WorkWithTemplate : GarroTixWebPanelTemplate
	{
		protected override string StartCode(WebObject helper) => helper.ItemsStartCode() + ((WorkWithObject)helper).StartEventInitializationCode();
	}
}
