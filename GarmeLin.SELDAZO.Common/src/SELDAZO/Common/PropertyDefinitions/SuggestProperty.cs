/*
 * Exposes one shared instance of the inherited suggest property, created by the static constructor
 * when the type is first touched.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
	{
		private static SuggestProperty instance;

		static SuggestProperty()
		{
			SuggestProperty.instance = new SuggestProperty();
		}

		/// <summary>
		/// Returns the same object on each read.
		/// </summary>
		public static SuggestProperty Instance
		{
			get
			{
				return SuggestProperty.instance;
			}
		}
	}
}
