/*
 * Provides one shared NumericControlTypeMinProperty of this subtype; the static constructor builds
 * it once, and the base class supplies its behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class NumericControlTypeMinProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeMinProperty
	{
		private static readonly NumericControlTypeMinProperty instance;

		static NumericControlTypeMinProperty()
		{
			instance = new NumericControlTypeMinProperty();
		}

		/// <summary>
		/// Hides the inherited Instance, so code that names the base type keeps getting the base
		/// member.
		/// </summary>
		public new static NumericControlTypeMinProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
