// The pattern's view of the entity manager's tabular component (the general
// component, or a parallel transaction's; its parts, as GarroTixWebPanelTemplate writes them from the helper,
// GeneralObject): its Start, Refresh and Load events, the helper's events and the actions' events; the standard actions
// whose events the template defines (update, delete) call the entity manager in their mode.
using System.Linq;

namespace GarmeLin.GarroTix.Templates
{
	public class GeneralTemplate : GarroTixWebPanelTemplate
	{
		protected override string Events(WebObject helper)
		{
			var general = (GeneralObject)helper;
			string load = general.EventLoadCode();
			return Event("Start", general.EventStartCode()) + Event("Refresh", general.EventRefreshCode()) + (load.Length == 0 ? "" : Event("Load", load))
				+ general.GenerateEvents() + general.EventActions()
				+ string.Concat(general.TabularElement.Actions?.Actions.Where(a => a.EventAlreadyDefined).Select(a => Event(a.EventName, general.CallEntityManager(a.Name))) ?? new string[0]);
		}
	}
}
