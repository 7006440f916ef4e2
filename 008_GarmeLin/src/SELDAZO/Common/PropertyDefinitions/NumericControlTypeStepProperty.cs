using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Designer.Properties;
using Jalnora.Architecture.Language.Service;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// The `new` Instance shadows the base definition's singleton. Base-typed access keeps
	/// returning the base object.
	/// </summary>
	public class NumericControlTypeStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.NumericControlTypeStepProperty
	{
        public static new NumericControlTypeStepProperty Instance { get; }

        /// <summary>
        /// The type initializer runs once, so every read of Instance yields this same object.
        /// </summary>
        static NumericControlTypeStepProperty()
		{
            Instance = new NumericControlTypeStepProperty();
        }
	}
}
