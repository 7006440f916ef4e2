	/*
	 * Builds the default preview panel object name from GeneratedPreviewPanelObjectNameFormat and
	 * the <ObjectName> keyword. When the model has no standard CSV import action, a null format is
	 * passed on to Strings.ReplaceKeyword.
	 */
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common.Entities;
	using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{


  public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Property<string>
  {
    public static string GetDefaultValue(KBModel model, string objectName, string gridName)
    {
      return Strings.ReplaceKeyword(GlobalSettings.GetImportFromCsvStandardAction(model)?.GeneratedPreviewPanelObjectNameFormat, "<ObjectName>", objectName + gridName);
    }
  }
}
