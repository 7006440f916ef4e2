using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers
{
    using Constants = LanviRa.Utils.Constants;

    /// <summary>
    /// Keeps the model's GlobalEvents external object holding the global events that the
    /// generated objects raise and handle (modal windows, transactions, wizards, comments).
    /// </summary>
    public class GlobalEventsHelper
    {
        public static readonly GlobalEventsHelper Instance = new GlobalEventsHelper();

        /// <summary>
        /// Each global event with the names of its parameters, in order.
        /// </summary>
        private static readonly KeyValuePair<string, string[]>[] LanviRaGlobalEvents =
        {
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.RefreshEntityManager, new string[0]),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.WizardNext, new string[0]),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.NewCommentsAvailable, new string[0]),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.ThreadDeleted, new string[0]),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.ThreadResolved, new string[0]),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.DataUnitSelected, new string[0]),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.ModalConfirmed, new[] { Constants.GlobalEvents.ModalEventsParameters.ProgramName, Constants.GlobalEvents.ModalEventsParameters.ReturnValues }),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.ModalCancelled, new[] { Constants.GlobalEvents.ModalEventsParameters.ProgramName }),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.TransactionConfirmed, new[] { Constants.GlobalEvents.TransactionEventParameters.TransactionEventArgs }),
            new KeyValuePair<string, string[]>(Constants.GlobalEvents.TransactionCancelled, new[] { Constants.GlobalEvents.TransactionEventParameters.TransactionEventArgs }),
        };

        private GlobalEventsHelper()
        {
        }

        /// <summary>
        /// True when the model's GlobalEvents object lacks one of the global events, so that
        /// UpdateGlobalEvents has something to do. A model without that object, or a server
        /// knowledge base, needs nothing.
        /// </summary>
        public bool CheckGlobalEvents(KBModel model)
        {
            ExternalObject globalEvents = GetGlobalEventsObject(model);
            return globalEvents != null && GetMissingEvents(globalEvents).Any();
        }

        /// <summary>
        /// Adds the missing global events, with their parameters, to the model's GlobalEvents
        /// object and saves it; events already there are left as they are.
        /// </summary>
        public void UpdateGlobalEvents(KBModel model)
        {
            ExternalObject globalEvents = GetGlobalEventsObject(model);
            if (globalEvents == null)
                return;

            List<KeyValuePair<string, string[]>> missing = GetMissingEvents(globalEvents).ToList();
            if (missing.Count == 0)
                return;

            foreach (KeyValuePair<string, string[]> globalEvent in missing)
            {
                ExternalObjectEvent newEvent = new ExternalObjectEvent(globalEvent.Key);
                foreach (string parameter in globalEvent.Value)
                    newEvent.Parameters.Add(parameter);
                globalEvents.Events.Add(newEvent);
            }
            globalEvents.Save();
        }

        private static ExternalObject GetGlobalEventsObject(KBModel model)
        {
            if (model == null || Context.GetIsServerKnowledgeBase(model))
                return null;
            return ExternalObject.Get(model, Constants.GlobalEventsGUID) ?? ExternalObject.Get(model, Constants.GlobalEventsName);
        }

        private static IEnumerable<KeyValuePair<string, string[]>> GetMissingEvents(ExternalObject globalEvents)
        {
            return LanviRaGlobalEvents.Where(e => !globalEvents.Events.Any(existing => string.Equals(existing.Name, e.Key, System.StringComparison.OrdinalIgnoreCase)));
        }
    }
}
