/*
 * Holds a single shared NationalModeProperty of this subtype, created once, with everything else
 * inherited from the base class.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class NationalModeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NationalModeProperty
	{
		/// <summary>
		/// The field is readonly, so the static constructor's assignment is the only one and every
		/// read returns the same object.
		/// </summary>
		private static readonly NationalModeProperty instance;

		static NationalModeProperty()
		{
			instance = new NationalModeProperty();
		}

		public new static NationalModeProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
