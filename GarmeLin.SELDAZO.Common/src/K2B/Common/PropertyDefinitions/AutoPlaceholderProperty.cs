/*
 * Keeps a single AutoPlaceholderProperty of this subtype for shared use; everything except the
 * instance is inherited from the base definition.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class AutoPlaceholderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AutoPlaceholderProperty
	{
		private static readonly AutoPlaceholderProperty instance;

		static AutoPlaceholderProperty()
		{
			instance = new AutoPlaceholderProperty();
		}

		/// <summary>
		/// Hides the inherited Instance, so code that names the base type still reaches the base
		/// member.
		/// </summary>
		public new static AutoPlaceholderProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
