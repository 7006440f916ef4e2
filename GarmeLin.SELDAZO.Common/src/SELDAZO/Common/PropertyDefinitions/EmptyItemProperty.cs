/*
 * Keeps one shared instance of the inherited empty-item property, set by the static constructor.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class EmptyItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemProperty
	{
		private static EmptyItemProperty instance;

		static EmptyItemProperty()
		{
			EmptyItemProperty.instance = new EmptyItemProperty();
		}

		/// <summary>
		/// Returns the same object every time.
		/// </summary>
		public static EmptyItemProperty Instance
		{
			get
			{
				return EmptyItemProperty.instance;
			}
		}
	}
}
