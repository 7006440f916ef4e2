// The pattern's view of the entity manager web panel (its parts, as
// GarroTixWebPanelTemplate writes them from the entity manager's helper, EntityManagerObject): the Start event sets up the
// items, the title with the fixed data, the components' titles, the panel's line separators and pop-up (and, without the
// smooth experience, loads the context and the tabs), then the components; the element's Refresh event; the helper's
// events, the components' load subroutines, the subscription and comments events and the global refresh event.
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.GarroTix.Templates
{
	public class EntityManagerTemplate : GarroTixWebPanelTemplate
	{
		protected override string Events(WebObject helper)
		{
			var manager = (EntityManagerObject)helper;
			EntityManagerElement element = manager.EntityManagerElement;
			bool smooth = SELDAZOGeneralSettings.Get(element.Instance.Model).HasSmoothUX();
			var start = new System.Text.StringBuilder(manager.ItemsStartCode());
			start.AppendLine(element.AssignFixedDataCaption()).Append(element.InitializeVariablesForComponentDynamicTitles()).Append(manager.GetInitializationCode());
			if (!smooth)
			{
				element.Instance.Settings.Context.AppendContextLoadCode(start);
				element.AppendComponentsLoadCode(start);
				start.Append(element.GetTrnContextNextTabConfigurationUpdateCode());
			}
			start.Append(element.GetStartEventInitializationCode());
			return Event("Start", start.ToString()) + element.GenerateRefreshEvent(smooth) + "\r\n" + manager.GenerateEvents() + element.GenerateComponentLoadSubroutines()
				+ element.GenerateSubscriptionAndCommentsEvents() + element.GenerateRefreshEntityManagerGlobalEvent();
		}
	}
}
