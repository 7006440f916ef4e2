/*
 * Offers one shared ControlInfoCollectionMaxSelectionSizeProperty of this subtype; the static
 * constructor creates it once, and the base class defines how the property behaves.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class ControlInfoCollectionMaxSelectionSizeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoCollectionMaxSelectionSizeProperty
	{
		private static readonly ControlInfoCollectionMaxSelectionSizeProperty instance;

		static ControlInfoCollectionMaxSelectionSizeProperty()
		{
			instance = new ControlInfoCollectionMaxSelectionSizeProperty();
		}

		/// <summary>
		/// This hides rather than overrides the base Instance, so code holding the base type name
		/// keeps getting the base member and never this object.
		/// </summary>
		public new static ControlInfoCollectionMaxSelectionSizeProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
