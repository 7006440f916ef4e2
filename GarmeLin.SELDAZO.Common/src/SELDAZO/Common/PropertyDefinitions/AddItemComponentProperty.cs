/*
 * Keeps a single shared object of the inherited add-item component property, assigned in the
 * static constructor on first use of the type.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class AddItemComponentProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentProperty
	{
		private static AddItemComponentProperty instance;

		static AddItemComponentProperty()
		{
			AddItemComponentProperty.instance = new AddItemComponentProperty();
		}

		/// <summary>
		/// Every read returns that one object.
		/// </summary>
		public static AddItemComponentProperty Instance
		{
			get
			{
				return AddItemComponentProperty.instance;
			}
		}
	}
}
