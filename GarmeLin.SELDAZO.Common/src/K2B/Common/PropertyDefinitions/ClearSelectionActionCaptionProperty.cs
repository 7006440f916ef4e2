/*
 * Shares one ClearSelectionActionCaptionProperty of this subtype, created once in the static
 * constructor, with all property behavior inherited from its base.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class ClearSelectionActionCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ClearSelectionActionCaptionProperty
	{
		private static readonly ClearSelectionActionCaptionProperty instance;

		static ClearSelectionActionCaptionProperty()
		{
			instance = new ClearSelectionActionCaptionProperty();
		}

		/// <summary>
		/// The new modifier hides the base Instance, so which object a caller gets depends on
		/// whether it names this type or the base.
		/// </summary>
		public new static ClearSelectionActionCaptionProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
