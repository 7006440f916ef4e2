/*
 * Keeps one shared ConditionsProperty of this subtype, built once by the static constructor, and
 * otherwise relies entirely on the base class.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class ConditionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ConditionsProperty
	{
		private static readonly ConditionsProperty instance;

		static ConditionsProperty()
		{
			instance = new ConditionsProperty();
		}

		/// <summary>
		/// Hides the base member, so lookups that name the base type still go to the base Instance.
		/// </summary>
		public new static ConditionsProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
