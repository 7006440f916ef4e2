using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Shadows the inherited Instance with this subclass. Both objects exist separately and are
	/// reached by different type names.
	/// </summary>
	public class NumericControlTypeMaxProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.NumericControlTypeMaxProperty
	{
        public static new NumericControlTypeMaxProperty Instance { get; }

        /// <summary>
        /// The static constructor guarantees a single instance, created the first time this type is
        /// touched.
        /// </summary>
        static NumericControlTypeMaxProperty()
		{
            Instance = new NumericControlTypeMaxProperty();
        }
    }
}
