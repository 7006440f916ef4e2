/*
 * Keeps one shared instance of the inherited calculated description property. Because the
 * constructor is private, the static constructor is the only place that creates it.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class CalculatedDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty
	{
		/// <summary>
		/// Assigned once by the static constructor and read through Instance.
		/// </summary>
		private static CalculatedDescriptionProperty instance;

		static CalculatedDescriptionProperty()
		{
			CalculatedDescriptionProperty.instance = new CalculatedDescriptionProperty();
		}

		// Binds the base to the description property.
		private CalculatedDescriptionProperty() : base(LanviRa.Utils.PatternInstanceAttributes.Attribute.Description)
		{
		}

		public static CalculatedDescriptionProperty Instance
		{
			get
			{
				return CalculatedDescriptionProperty.instance;
			}
		}
	}
}
