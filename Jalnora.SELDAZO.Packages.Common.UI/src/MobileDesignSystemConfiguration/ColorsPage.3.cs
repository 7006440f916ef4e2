/*
 * Edits the colors section of the options held by MobileDSCContainer, with a nested JavaScript
 * bridge that handles scheme clicks and per-color edits from the page. Choosing a scheme stores
 * its name, reapplies its colors to the options, sends the resulting color list to the page as
 * JSON through a "colorSchemeChanged" event, then rebuilds the preview. Activating the page
 * replays the stored scheme.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using LanviRa.Utils;
using Newtonsoft.Json;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result
		{
			get
			{ return MobileDSCContainer.Result; }
		}
		public string ThemeName
		{
			get
			{
				return Result.ThemeName;
			}
		}
		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description
		{
			get { return "Colors"; }
		}

		public override string Html
		{
			get
			{
				return (OptionsPageHtml as ColorsPageHtml).Html;
			}
		}

		/// <summary>
		/// Calls SetColorScheme even though the name is unchanged, so the page gets the event and a
		/// fresh preview on each activation.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			#region IJavascriptMethods Members
			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}

			/// <summary>
			/// The setter casts to ColorsPage, so assigning any other WebPage throws
			/// InvalidCastException.
			/// </summary>
			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				get
				{
					return (LanviRa.Utils.UI.Controls.WebPage)ColorsPage;
				}
				set
				{
					ColorsPage = (ColorsPage)value;
				}
			}
			#endregion IJavascriptMethods Members

			public void ColorSchemeClicked( string colorSchemeName)
			{
				SelectColorScheme( colorSchemeName);
			}

			public void ColorItemChanged(string colorName, string value)
			{
				// An unknown color name changes nothing, but the preview is still rebuilt.
				Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.ColorValue color = ColorsPage.Result.SelectedColors.FirstOrDefault(c=>c.Name==colorName);
				if (color != null)
				{
					color.Value = value;
				}
				UpdatePreview();
			}
			public void SelectColorScheme( string colorSchemeName)
			{
				// Switches only when the name differs and the current theme offers a scheme with
				// that name; clicking the active scheme does nothing.
				if (ColorsPage.Result.ColorSchemeName != colorSchemeName)
				{
					LanviRa.Utils.ColorScheme colorScheme = MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(c => c.Name == colorSchemeName);
					if (colorScheme != null)
					{
						SetColorScheme(colorSchemeName);
					}
				}
			}

			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorsPage.Result.SetColorsFromScheme();
				// Inside this class, ColorScheme and ColorValue resolve to the nested
				// serialization types, which is why the library scheme above is fully qualified.
				// The payload has one entry per theme color.
				ColorScheme pageScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue() { Id = x.Name, Value = string.Empty, Enabled = false }))
				};

				foreach (ColorValue item in pageScheme.Colors)
				{
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}
				// Serializes as {"Id":name,"Colors":[{"Id":..,"Value":..,"Enabled":true},...]}.
				string colorsJson = JsonConvert.SerializeObject(pageScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", colorsJson);
				UpdatePreview();
			}
			
			public void UpdatePreview()
			{
				// Regenerates the whole preview from the full options and the current model into
				// PreviewFrame.
				ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}
			private class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }

				public ColorScheme()
				{
					;
				}
			}
			private class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }

				public ColorValue()
				{
					;
				}
			}

		}
	}
}
