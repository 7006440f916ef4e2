/*
 * Provides one shared EnableClearSelectionActionProperty of this subtype, built once in the static
 * constructor, and adds nothing to the inherited property behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class EnableClearSelectionActionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableClearSelectionActionProperty
	{
		private static readonly EnableClearSelectionActionProperty instance;

		static EnableClearSelectionActionProperty()
		{
			instance = new EnableClearSelectionActionProperty();
		}

		/// <summary>
		/// This hides the base Instance rather than overriding it, so which object is returned
		/// depends on the type name the caller uses.
		/// </summary>
		public new static EnableClearSelectionActionProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
