using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class CaseSensitiveProperty : Property<bool>
	{
		public override bool DefaultValue
		{
			get
			{
				return false;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Shows case sensitivity only where suggestions apply. That means an Edit control with a
		/// Suggest other than None, or a SuggestLanviRa control regardless of Suggest.
		/// </summary>
		private class CaseSensitiveVisibleResolver : IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;

			public CaseSensitiveVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// Both names must be listed so visibility is re-evaluated whenever Suggest or
				// ControlType changes.
				return new string[] { "Suggest", "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				Suggest_Enum suggestType = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				return (suggestType != Suggest_Enum.None && controlType == LanviRaControlType_Enum.Edit) || controlType == LanviRaControlType_Enum.SuggestLanviRa;
			}
		}
	}
}
