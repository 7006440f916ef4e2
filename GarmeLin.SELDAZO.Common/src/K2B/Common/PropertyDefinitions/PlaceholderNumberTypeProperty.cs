/*
 * Keeps a single PlaceholderNumberTypeProperty of this subtype for shared use, built once in the
 * static constructor, with all property behavior inherited from the base.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class PlaceholderNumberTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PlaceholderNumberTypeProperty
	{
		private static readonly PlaceholderNumberTypeProperty instance;

		static PlaceholderNumberTypeProperty()
		{
			instance = new PlaceholderNumberTypeProperty();
		}

		/// <summary>
		/// The new modifier hides the base Instance, so whether callers get this object depends on
		/// which type they name.
		/// </summary>
		public new static PlaceholderNumberTypeProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
