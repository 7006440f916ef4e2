/*
 * Shares one SelectAllCaptionProperty of this subtype, created once, with the same-named base
 * class defining its behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class SelectAllCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SelectAllCaptionProperty
	{
		private static readonly SelectAllCaptionProperty instance;

		static SelectAllCaptionProperty()
		{
			instance = new SelectAllCaptionProperty();
		}

		/// <summary>
		/// Hides the base Instance, so code that names the base type does not receive this object.
		/// </summary>
		public new static SelectAllCaptionProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
