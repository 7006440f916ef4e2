using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Helper;
using LanviRa.Utils;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public partial class CaseSensitiveProperty : Property<bool>
	{
		partial class CaseSensitiveVisibleResolver : IVisibleResolver
		{
			public CaseSensitiveVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			/// <summary>
			/// Visibility must be re-evaluated whenever Suggest or ControlType changes, because
			/// IsVisible reads both.
			/// </summary>
			public string[] GetDependencies()
			{
				return new[] { "Suggest", "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				// Case sensitivity is shown for an Edit control with suggestions turned on, or for
				// the SuggestLanviRa control type whatever the Suggest value is.
				return
					(suggest != Suggest_Enum.No && controlType == LanviRaControlType_Enum.Edit) ||
					controlType == LanviRaControlType_Enum.SuggestLanviRa;
			}
		}
	}
}
