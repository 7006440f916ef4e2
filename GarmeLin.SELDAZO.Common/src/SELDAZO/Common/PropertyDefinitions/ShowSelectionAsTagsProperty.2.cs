/*
 * Exposes one ShowSelectionAsTagsProperty object, built once and read through a static Instance
 * that hides the inherited one.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ShowSelectionAsTagsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowSelectionAsTagsProperty
	{
        public static new ShowSelectionAsTagsProperty Instance { get; }

        /// <summary>
        /// The runtime calls this once, before the first read of Instance.
        /// </summary>
        static ShowSelectionAsTagsProperty()
		{
            Instance = new ShowSelectionAsTagsProperty();
        }
	}
}
