/*
 * Gives the add-item caption control property a single shared instance, created at static
 * initialization. Apart from the Instance accessor, everything comes from the inherited
 * control-info definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class AddItemCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemCaptionProperty
    {
		#region Singleton

		private static AddItemCaptionProperty instance = new AddItemCaptionProperty();

		public static AddItemCaptionProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }


}
