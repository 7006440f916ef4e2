/*
 * Provides one shared ControlInfoCollectionMaxSelectionSizeProperty object, kept in a static
 * Instance that hides the base member of the same name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ControlInfoCollectionMaxSelectionSizeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoCollectionMaxSelectionSizeProperty
	{
        public static new ControlInfoCollectionMaxSelectionSizeProperty Instance { get; }

        /// <summary>
        /// Runs exactly once, so every read of Instance through this type yields the same object.
        /// </summary>
        static ControlInfoCollectionMaxSelectionSizeProperty()
		{
            Instance = new ControlInfoCollectionMaxSelectionSizeProperty();
        }
	}
}
