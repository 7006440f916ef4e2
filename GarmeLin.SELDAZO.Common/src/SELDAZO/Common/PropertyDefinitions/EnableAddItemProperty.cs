/*
 * Exposes one shared instance of the inherited enable-add-item property; the static constructor
 * creates it before Instance is first read.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class EnableAddItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemProperty
	{
		private static EnableAddItemProperty instance;

		static EnableAddItemProperty()
		{
			EnableAddItemProperty.instance = new EnableAddItemProperty();
		}

		/// <summary>
		/// Returns that object; nothing here replaces it later.
		/// </summary>
		public static EnableAddItemProperty Instance
		{
			get
			{
				return EnableAddItemProperty.instance;
			}
		}
	}
}
