	/*
	 * Builds the default generated object name by passing the standard CSV import action's name
	 * format to Strings.ReplaceKeyword for the <ObjectName> keyword, with objectName and gridName
	 * joined without a separator.
	 */
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common.Entities;
	using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{


  public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string>
  {
    public static string GetDefaultValue(KBModel model, string objectName, string gridName)
    {
      return Strings.ReplaceKeyword(GlobalSettings.GetImportFromCsvStandardAction(model)?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
    }
  }
}
