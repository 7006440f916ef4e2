using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Hides the base Instance with a subclass singleton. Which object is returned depends on the
	/// type used to read it.
	/// </summary>
	public class NumericControlTypeMinProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.NumericControlTypeMinProperty
	{
        public static new NumericControlTypeMinProperty Instance { get; }

        /// <summary>
        /// Created once during type initialization. The getter-only Instance is fixed from then on.
        /// </summary>
        static NumericControlTypeMinProperty()
		{
            Instance = new NumericControlTypeMinProperty();
        }
	}
}
