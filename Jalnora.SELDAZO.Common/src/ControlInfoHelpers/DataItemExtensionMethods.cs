// Its callers are in parts 008, 009, 011 and 012 (IsLanviRaControlWithCreateItemOption on an IDataItemWithControlInfo).
using System.Linq;

namespace Jalnora.SELDAZO.Common.ControlInfoHelpers
{
    public static class DataItemExtensionMethods
    {
        /// <summary>
        /// True when the item's control offers to create a new item: a control type that gets an
        /// add-item option (Helpers.ControlsWithAddItem) whose Enable Add Item is on.
        /// </summary>
        public static bool IsLanviRaControlWithCreateItemOption(this IDataItemWithControlInfo dataItem)
        {
            return Jalnora.SELDAZO.Common.Helpers.Helpers.ControlsWithAddItem.Contains(dataItem.ControlType) && dataItem.GetControlInfoEnableAddItem();
        }
    }
}
