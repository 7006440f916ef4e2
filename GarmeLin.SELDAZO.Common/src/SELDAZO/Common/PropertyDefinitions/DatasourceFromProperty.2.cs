/*
 * Makes one DatasourceFromProperty object available through a static Instance, hiding the Instance
 * it inherits.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class DatasourceFromProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty
	{
        /// <summary>
        /// Reads through the base type name bind to the hidden member instead of this one.
        /// </summary>
        public static new DatasourceFromProperty Instance { get; }

        static DatasourceFromProperty()
		{
            Instance = new DatasourceFromProperty();
        }
	}
}
