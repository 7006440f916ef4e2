/*
 * Holds a single ControlInfoValuesProperty of this subtype for shared use, built once, with all
 * other behavior inherited.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class ControlInfoValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoValuesProperty
	{
		private static readonly ControlInfoValuesProperty instance;

		static ControlInfoValuesProperty()
		{
			instance = new ControlInfoValuesProperty();
		}

		/// <summary>
		/// Hides the inherited Instance, so code that names the base type does not receive this
		/// object.
		/// </summary>
		public new static ControlInfoValuesProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
