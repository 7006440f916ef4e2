// 001's Jalnora.SELDAZO.Common.Entities.GlobalSettings reads the pattern's global settings through
// GarmeLin.GarroTix.GlobalSettings (by name, from this assembly), and this part's export generators
// call it; each member hands on the model's pattern settings (GarroTixSettings), as the pattern's own generation reads them.
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.GarroTix
{
    public static class GlobalSettings
    {
        // A grid's generated export is named as the pattern names its exports ("Export<ObjectName>").
        public static string GetGeneratedReportObjectNameFormat(KBModel model) => GarroTixSettings.Get(model).Objects.Export;

        public static System.Collections.Generic.IEnumerable<IContextVariable> GetContextVariables(KBModel model) => GarroTixSettings.Get(model).Context;

        public static IExportToExcel GetExportStandardAction(KBModel model) => GarroTixSettings.Get(model).StandardActions.Export;

        public static IExportToCsv GetExportCsvStandardAction(KBModel model) => GarroTixSettings.Get(model).StandardActions.ExportToCsv;

        public static IImportAction GetImportFromCsvStandardAction(KBModel model) => GarroTixSettings.Get(model).StandardActions.ImportFromCsv;
    }
}
