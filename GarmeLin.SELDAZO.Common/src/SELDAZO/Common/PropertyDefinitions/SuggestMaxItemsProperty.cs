/*
 * Provides one shared instance of the inherited suggest max items property, built by the static
 * constructor before first use.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class SuggestMaxItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestMaxItemsProperty
	{
		private static SuggestMaxItemsProperty instance;

		static SuggestMaxItemsProperty()
		{
			SuggestMaxItemsProperty.instance = new SuggestMaxItemsProperty();
		}

		/// <summary>
		/// Returns the object stored in the private field.
		/// </summary>
		public static SuggestMaxItemsProperty Instance
		{
			get
			{
				return SuggestMaxItemsProperty.instance;
			}
		}
	}
}
