/*
 * Derives a default generated object name. It takes the name format of the model's standard CSV
 * import action and replaces its "<ObjectName>" keyword with the object name followed by the grid
 * name.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Util;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string>
    {
        public static string GetDefaultValue(KBModel model, string objectName, string gridName)
        {
            var importAction = GlobalSettings.GetImportFromCsvStandardAction(model);
            // With no standard action, the null-conditional passes a null format. Object
            // "Customer" and grid "Grid1" give the replacement text "CustomerGrid1"; an empty grid
            // name leaves just "Customer".
            return LanviRa.Utils.Strings.ReplaceKeyword(importAction?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
        }
    }
  
}
