/*
 * Checks each action and action group against the regions a layout object offers. Any element
 * whose position the layout does not support gets a warning and is moved to Bottom. Actions are
 * handled before action groups, and elements are changed in place.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    public static class ActionObjectLayoutHelper
    {
        /// <summary>
        /// Does nothing when actions is null, and layoutObject is only read when actions is
        /// non-null. Callers see the new Layout on the same element objects afterwards.
        /// </summary>
        public static void CheckActionsLayoutAvailability(ActionsElement actions, LayoutObject layoutObject)
        {
            if (actions != null)
            {
                List<string> availableActionRegions = layoutObject.AvailableActionsRegions;

                foreach (ActionElement action in actions.Actions)
                {
                    // TwoPane and None pass even when they are not in the region list. Example:
                    // GetLayout() returns "Right" and the regions are {"Top","Bottom"}, so a
                    // warning is logged and Layout becomes "Bottom".
                    if (!availableActionRegions.Contains(action.GetLayout()) && action.GetLayout() != "TwoPane" && action.GetLayout() != "None")
                    {
                        CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutDoesNotSupportPositionBottomWillBeUsed, action.GetLayout(), action.Name), MessageLevel.Warning));
                        action.Layout = "Bottom";
                    }
                }
                // Action groups follow the same rule and message as single actions, after all
                // actions are done.
                foreach (ActionGroupElement actionGroup in actions.ActionGroups)
                {
                    // Contains and the other checks all use GetLayout(), so a derived value
                    // is checked the same way everywhere.
                    if (!availableActionRegions.Contains(actionGroup.GetLayout()) && actionGroup.GetLayout() != "TwoPane" && actionGroup.GetLayout() != "None")
                    {
                        CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutDoesNotSupportPositionBottomWillBeUsed, actionGroup.GetLayout(), actionGroup.Name), MessageLevel.Warning));
                        actionGroup.Layout = "Bottom";
                    }
                }
            }
        }
    }
}
