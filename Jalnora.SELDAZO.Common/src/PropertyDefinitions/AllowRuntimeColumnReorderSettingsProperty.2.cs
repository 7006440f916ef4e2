/*
 * Creates the one shared AllowRuntimeColumnReorderSettingsProperty when the type is first used,
 * and declares an empty abstract base over the same value type.
 */
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Windows.Forms.Design;    

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public partial class AllowRuntimeColumnReorderSettingsProperty : Property<RuntimeColumnReorderValue>
    {
        static AllowRuntimeColumnReorderSettingsProperty()
        {
            // Runs once, before Instance is first read.
            Instance = new AllowRuntimeColumnReorderSettingsProperty();
        }
    }

	public abstract class AllowRuntimeColumnReorderProperty : Property<RuntimeColumnReorderValue>
	{ 
	}
}
