/*
 * Offers the empty-item text control property as a single shared object, created when the type
 * initializes. Only the Instance accessor is added on top of the inherited definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class EmptyItemTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemTextProperty
    {
		#region Singleton

		private static EmptyItemTextProperty instance = new EmptyItemTextProperty();

		public static EmptyItemTextProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
