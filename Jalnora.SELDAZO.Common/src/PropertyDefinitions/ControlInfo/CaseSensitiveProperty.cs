/*
 * Defines a boolean "CaseSensitive" setting, false by default and filed under the Suggest
 * category. A nested resolver decides whether it is shown in the property grid. The resolver reads
 * the Suggest and ControlType values from the same property bag and shows the setting only for
 * suggest-style edits.
 */
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class CaseSensitiveProperty : Property<bool>
	{
		#region PropertyName
		private const string PropertyName = "CaseSensitive";
		#endregion

		#region Constructors
		protected CaseSensitiveProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
		{
			Category = @"item\Suggest";
			Description = "Suggest is case-sensitive (edits with suggest only).";
			DefaultValue = false;

			VisibleResolver = new CaseSensitiveVisibleResolver(proxy);
		}
		#endregion

		#region CaseSensitiveVisibleResolver
		private class CaseSensitiveVisibleResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			public CaseSensitiveVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region IVisibleResolver members
			public string[] GetDependencies()
			{
				// Lists exactly the two properties that IsVisible reads, so a change to either one
				// lets the visibility check run again.
				return new[] { "Suggest", "ControlType" };
			}

			/// <summary>
			/// Visible for a plain Edit with some Suggest mode, or always for the SuggestLanviRa
			/// control. Other control types hide it even when Suggest is set.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");

				// Worked case: ControlType Edit with Suggest None gives false || false, so the
				// setting stays hidden until some Suggest mode is picked.
				return (suggest != Suggest_Enum.None && controlType == LanviRaControlType_Enum.Edit)
					|| controlType == LanviRaControlType_Enum.SuggestLanviRa;
			}
			#endregion
		}
		#endregion
	}
}
