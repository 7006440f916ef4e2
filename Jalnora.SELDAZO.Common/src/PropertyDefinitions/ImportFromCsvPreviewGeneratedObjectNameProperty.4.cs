/*
 * Derives the default name of a generated preview object. It reads the preview name format from
 * the model's standard CSV import action and substitutes the object and grid names for its
 * keyword.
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
    public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : Property<string>
    {
        public static string GetDefaultValue(KBModel model, string objectName, string gridName)
        {
            var importAction = GlobalSettings.GetImportFromCsvStandardAction(model);
            // A missing standard action passes a null format. Object "Orders" with grid ""
            // supplies just "Orders" as the replacement text.
            return LanviRa.Utils.Strings.ReplaceKeyword(importAction?.GeneratedPreviewObjectNameFormat, "<ObjectName>", objectName + gridName);
        }
    }
  
}
