/*
 * Supplies one DateRangeSetProviderProperty object through a get-only static Instance that hides
 * the inherited member.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class DateRangeSetProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.DateRangeSetProviderProperty
	{
        public static new DateRangeSetProviderProperty Instance { get; }

        /// <summary>
        /// The runtime runs this once, so the object is created a single time and shared by all
        /// reads of this Instance.
        /// </summary>
        static DateRangeSetProviderProperty()
		{
            Instance = new DateRangeSetProviderProperty();
        }
	}
}
