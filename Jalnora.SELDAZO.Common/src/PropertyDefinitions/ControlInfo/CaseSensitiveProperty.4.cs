using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public partial class CaseSensitiveProperty : Property<bool>
	{
		private partial class CaseSensitiveVisibleResolver : IVisibleResolver
		{
			public CaseSensitiveVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// Both names must be listed so visibility is recomputed when either property
				// changes.
				return new string[] { "Suggest", "ControlType" };
			}

			public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
			{
				Suggest_Enum suggestValue = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				// Since && binds tighter than ||, this shows the option for Edit controls with
				// suggest enabled, or for any SuggestLanviRa control whatever the Suggest value.
				return (suggestValue != Suggest_Enum.No && type == LanviRaControlType_Enum.Edit || type == LanviRaControlType_Enum.SuggestLanviRa);
			}
		}
	}
}
