/*
 * Exposes the new-item component parameters control property through a single instance created at
 * static initialization. The class adds only the Instance accessor, and its definition is
 * inherited unchanged from the base.
 */
using Artech.Common.Properties;
using LanviRa.Utils;using Artech.Packages.Patterns.Objects;

using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class NewItemComponentParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentParametersProperty
    {
		#region Singleton

		private static NewItemComponentParametersProperty instance = new NewItemComponentParametersProperty();

		public static NewItemComponentParametersProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
