/*
 * Defines the abstract on/off property, stored under the name "Export", that enables spreadsheet
 * export for an item, with its help text taken from the resource messages.
 */
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToSpreadsheetProperty : Property<bool>
    {
        public const string PropertyName = "Export";
        protected ExportToSpreadsheetProperty() : base(PropertyName, "Export to spreadsheet enabled")
        {
            Description = Messages.ExportCaptionHelper;
            Category = "item\\Export to spreadsheet";
            ReturnDefault = ReturnDefaultOption.WhenInvisible;
        }
    }
}
