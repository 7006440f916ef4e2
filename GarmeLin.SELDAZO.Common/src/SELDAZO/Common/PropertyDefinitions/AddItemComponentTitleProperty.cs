/*
 * Provides one shared instance of the inherited add-item component title property. The static
 * constructor sets it once, before any static member of this type is used.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class AddItemComponentTitleProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentTitleProperty
	{
		private static AddItemComponentTitleProperty instance;

		static AddItemComponentTitleProperty()
		{
			AddItemComponentTitleProperty.instance = new AddItemComponentTitleProperty();
		}

		/// <summary>
		/// Each read returns the same object.
		/// </summary>
		public static AddItemComponentTitleProperty Instance
		{
			get
			{
				return AddItemComponentTitleProperty.instance;
			}
		}
	}
}
