/*
 * Provides one shared instance of the inherited empty-item text property, created once in the
 * static constructor.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class EmptyItemTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemTextProperty
	{
		private static EmptyItemTextProperty instance;

		static EmptyItemTextProperty()
		{
			EmptyItemTextProperty.instance = new EmptyItemTextProperty();
		}

		/// <summary>
		/// Each read yields that single object.
		/// </summary>
		public static EmptyItemTextProperty Instance
		{
			get
			{
				return EmptyItemTextProperty.instance;
			}
		}
	}
}
