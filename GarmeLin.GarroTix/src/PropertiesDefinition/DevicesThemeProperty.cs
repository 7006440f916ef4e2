// The general settings' theme of the objects generated without responsive design, whose name
// WorkWithElement reads (beside 019's ResponsiveWebThemeProperty for responsive ones): the web objects' "Theme".
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.PropertiesDefinition
{
	public class DevicesThemeProperty : Property<ThemeWebReference>
	{
		public static DevicesThemeProperty Instance { get; } = new DevicesThemeProperty();

		private DevicesThemeProperty() : base("Theme", "Theme")
		{
		}
	}
}
