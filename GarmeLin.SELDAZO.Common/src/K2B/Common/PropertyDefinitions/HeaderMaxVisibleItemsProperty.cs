/*
 * Keeps one shared HeaderMaxVisibleItemsProperty of this subtype, created once by the static
 * constructor, with all behavior inherited from the base.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class HeaderMaxVisibleItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HeaderMaxVisibleItemsProperty
	{
		private static readonly HeaderMaxVisibleItemsProperty instance;

		static HeaderMaxVisibleItemsProperty()
		{
			instance = new HeaderMaxVisibleItemsProperty();
		}

		/// <summary>
		/// Hides the base Instance, so callers get this object only when they name this type.
		/// </summary>
		public new static HeaderMaxVisibleItemsProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
