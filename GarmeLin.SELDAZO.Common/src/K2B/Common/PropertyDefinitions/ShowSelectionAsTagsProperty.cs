/*
 * Holds a single ShowSelectionAsTagsProperty of this subtype for shared use; the static
 * constructor builds it once and the base does the rest.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class ShowSelectionAsTagsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowSelectionAsTagsProperty
	{
		private static readonly ShowSelectionAsTagsProperty instance;

		static ShowSelectionAsTagsProperty()
		{
			instance = new ShowSelectionAsTagsProperty();
		}

		/// <summary>
		/// The new modifier hides the base Instance, so only code that names this type gets this
		/// object.
		/// </summary>
		public new static ShowSelectionAsTagsProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
