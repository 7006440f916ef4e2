/*
 * Provides one shared NumericControlTypeStepProperty of this subtype; the static constructor
 * builds it once, and the base class supplies its behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class NumericControlTypeStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeStepProperty
	{
		private static readonly NumericControlTypeStepProperty instance;

		static NumericControlTypeStepProperty()
		{
			instance = new NumericControlTypeStepProperty();
		}

		/// <summary>
		/// Hides the base Instance, so only lookups that name this type return this object.
		/// </summary>
		public new static NumericControlTypeStepProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
