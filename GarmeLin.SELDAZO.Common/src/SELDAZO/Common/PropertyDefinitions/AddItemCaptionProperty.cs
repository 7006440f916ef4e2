/*
 * Holds one shared instance of the inherited add-item caption property, created by the static
 * constructor before Instance is first read.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class AddItemCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemCaptionProperty
	{
		private static AddItemCaptionProperty instance;

		static AddItemCaptionProperty()
		{
			AddItemCaptionProperty.instance = new AddItemCaptionProperty();
		}

		/// <summary>
		/// Always returns that same object.
		/// </summary>
		public static AddItemCaptionProperty Instance
		{
			get
			{
				return AddItemCaptionProperty.instance;
			}
		}
	}
}
