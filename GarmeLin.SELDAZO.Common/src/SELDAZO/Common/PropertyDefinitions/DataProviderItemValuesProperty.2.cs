/*
 * Keeps a single DataProviderItemValuesProperty object available through a static Instance that
 * hides the base type's Instance.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class DataProviderItemValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty
	{
        public static new DataProviderItemValuesProperty Instance { get; }

        /// <summary>
        /// Runs once before the first read of Instance, so that read never sees null.
        /// </summary>
        static DataProviderItemValuesProperty()
		{
            Instance = new DataProviderItemValuesProperty();
        }
	}
}
