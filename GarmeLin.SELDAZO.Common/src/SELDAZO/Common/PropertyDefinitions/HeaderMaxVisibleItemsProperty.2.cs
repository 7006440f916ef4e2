/*
 * Exposes one HeaderMaxVisibleItemsProperty object through a static Instance that hides the
 * inherited member of the same name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class HeaderMaxVisibleItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HeaderMaxVisibleItemsProperty
	{
        public static new HeaderMaxVisibleItemsProperty Instance { get; }

        /// <summary>
        /// Runs once, so Instance always returns the same object.
        /// </summary>
        static HeaderMaxVisibleItemsProperty()
		{
            Instance = new HeaderMaxVisibleItemsProperty();
        }
	}
}
