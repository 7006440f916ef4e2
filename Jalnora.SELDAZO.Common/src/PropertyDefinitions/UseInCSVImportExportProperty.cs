/*
 * Base for the boolean property that decides whether an item takes part in CSV import and export.
 * It is filed under Behaviour and is on by default. Its name is public so other code can read the
 * value by name.
 */
using System.ComponentModel;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class UseInCSVImportExportProperty : Property<bool>
	{
		protected UseInCSVImportExportProperty() : base(PropertyName, "Use in CSV Import/Export")
		{
			DefaultValue = true;
			Category = "item\\Behaviour";
		}

		public static readonly string PropertyName = "UseInCSVImportExport";
	}
}
