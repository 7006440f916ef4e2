	/*
	 * Builds the default preview object name by passing GeneratedPreviewObjectNameFormat to
	 * Strings.ReplaceKeyword for the <ObjectName> keyword, with objectName and gridName joined
	 * directly, so "Customer" and "Grid1" give "CustomerGrid1".
	 */
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common.Entities;
	using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{


  public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : Property<string>
  {
    public static string GetDefaultValue(KBModel model, string objectName, string gridName)
    {
      return Strings.ReplaceKeyword(GlobalSettings.GetImportFromCsvStandardAction(model)?.GeneratedPreviewObjectNameFormat, "<ObjectName>", objectName + gridName);
    }
  }
}
