/*
 * Keeps one shared SortDescriptionsProperty of this subtype, built once, with all property
 * behavior inherited from the base class.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class SortDescriptionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty
	{
		private static readonly SortDescriptionsProperty instance;

		static SortDescriptionsProperty()
		{
			instance = new SortDescriptionsProperty();
		}

		/// <summary>
		/// Hides the inherited Instance, so lookups that name the base type still return the base
		/// member.
		/// </summary>
		public new static SortDescriptionsProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
