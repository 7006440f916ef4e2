/*
 * Holds a single EnableSelectAllActionProperty of this subtype for shared use, created once, and
 * otherwise inherits everything from the base.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class EnableSelectAllActionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableSelectAllActionProperty
	{
		private static readonly EnableSelectAllActionProperty instance;

		static EnableSelectAllActionProperty()
		{
			instance = new EnableSelectAllActionProperty();
		}

		/// <summary>
		/// The new modifier hides the inherited Instance, so code that names the base type does not
		/// receive this object.
		/// </summary>
		public new static EnableSelectAllActionProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
