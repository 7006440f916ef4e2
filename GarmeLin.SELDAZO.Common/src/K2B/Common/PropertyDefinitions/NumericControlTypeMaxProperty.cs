/*
 * Provides one shared NumericControlTypeMaxProperty of this subtype; the static constructor builds
 * it once, and the base class supplies its behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class NumericControlTypeMaxProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeMaxProperty
	{
		private static readonly NumericControlTypeMaxProperty instance;

		static NumericControlTypeMaxProperty()
		{
			instance = new NumericControlTypeMaxProperty();
		}

		/// <summary>
		/// Hides the base Instance, so only lookups that name this type return this object.
		/// </summary>
		public new static NumericControlTypeMaxProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
