/*
 * Merges the events the chosen layout helper supplies with the subclass's own events and
 * subroutines, then inserts the combined set into the object's source code.
 */
using System.Linq;
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.BasicLayout;

using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonEvents
    {
        public abstract IEnumerable<CommonEvent> GetEventOrSubs();

        public string UpdateEventsAndSubroutines(string code, IReplaceObjectLayoutObject replaceObjectLayoutObject, IK2BInstance instance)
        {
            BaseObjectLayoutHelper objLayoutHlp;

            // The helper picked here decides both the grid-layout filter and which layout events
            // are merged in.
            if (instance.IsGeneratingResponsive)
            {
                objLayoutHlp = replaceObjectLayoutObject.AbstractWebFormLayoutHelper;
            }
            else
            {
                objLayoutHlp = replaceObjectLayoutObject.ObjectLayoutHelper;
            }

            // With a grid layout only events flagged for work-with use are kept; with any other
            // layout every event is kept.
            IEnumerable<CommonEvent> eventsToUpdate = GetEventOrSubs().Where((eventOrSub) => eventOrSub.GetUseInWorkWith() || !objLayoutHlp.IsGridLayout());

            // Union keeps the layout events first and drops duplicate events that also come from
            // the subclass.
            IEnumerable<CommonEvent> resultEvents = objLayoutHlp.LayoutEvents(instance, replaceObjectLayoutObject).Union(eventsToUpdate);
            
            return LayoutObjectEventsHelper.AddEventNodesToObjectSource(code, resultEvents);
        }
    }
}
