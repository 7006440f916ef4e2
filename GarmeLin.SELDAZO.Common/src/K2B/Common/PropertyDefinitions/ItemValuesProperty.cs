/*
 * Exposes one ItemValuesProperty of this subtype for shared use; the same-named base class defines
 * the property.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class ItemValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValuesProperty
	{
		private static readonly ItemValuesProperty instance;

		static ItemValuesProperty()
		{
			instance = new ItemValuesProperty();
		}

		/// <summary>
		/// The new modifier hides the base member, so code that names the base type still gets the
		/// base Instance.
		/// </summary>
		public new static ItemValuesProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
