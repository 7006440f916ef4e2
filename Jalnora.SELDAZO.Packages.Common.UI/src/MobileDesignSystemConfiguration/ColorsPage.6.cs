/*
 * A page of color options for a mobile design settings result, with methods exposed to page script
 * under the "colors" namespace. When the page is activated, it re-applies the stored color scheme.
 * Picking a scheme replaces the selected colors with that scheme's colors. It then sends a JSON
 * list of the theme's colors to the page in a "colorSchemeChanged" event and rebuilds the preview.
 * Editing one color changes only that entry before the preview is rebuilt.
 */
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using LanviRa.Utils.UI.Controls;
using static LanviRa.Utils.UI.XmlToHtml;
using Jalnora.SELDAZO.Common;
using LanviRa.UndefinedValues;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result => (MobileDSCOptions)MobileDSCContainer.Result;

		public string ThemeName => Result.ThemeName;

		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description
		{
			get
			{
				return "Colors";
			}
		}

		public override string Html
		{
			get
			{
				return OptionsPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
			(JavascriptMethodsClass as JavascriptMethods).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private class ColorScheme
			{
				public ColorScheme()
				{
				}

				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }
			}

			private class ColorValue
			{
				public ColorValue()
				{
				}

				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }
			}

			private ColorsPage ColorsPage;

			public string JsNamespace => "colors";

			public WebPage Parent
			{
				get
				{
					return ColorsPage;
				}

				set
				{
					ColorsPage = (ColorsPage)value;
				}
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				this.SelectColorScheme(colorSchemeName);
			}

			public void ColorItemChanged(string colorName, string value)
			{
				MobileDSCOptions options = ColorsPage.Result;
				// Color names with no match are ignored, but the preview is still rebuilt.
				var color = options.SelectedColors.FirstOrDefault(c => c.Name == colorName);

				if(color != null)
				{
					color.Value = value;
				}

				this.UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Selecting the scheme that is already active does nothing, so colors that were
				// edited are not reset.
				if(ColorsPage.Result.ColorSchemeName == colorSchemeName)
				{
					return;
				}

				// Scheme names that are not among the theme's schemes are ignored.
				var colorScheme = MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => { return x.Name == colorSchemeName; });
				
				if(colorScheme == null)
				{
					return;
				}

				SetColorScheme(colorScheme.Name);
			}

			public void SetColorScheme(string colorSchemeName)
			{
				// One entry for each theme color, keyed by its name; the values are filled in
				// below, once the scheme has been applied.
				ColorScheme scheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x =>
					{
						return new ColorValue{ Id = x.Name, Value = string.Empty, Enabled = false };
					}))
				};

				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorsPage.Result.SetColorsFromScheme();

				// This loop reads SelectedColors after SetColorsFromScheme, so the payload carries
				// the values that call produced.
				foreach(var item in scheme.Colors)
				{
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}

				ColorsPage.RaiseEvent("colorSchemeChanged", JsonConvert.SerializeObject(scheme));

				this.UpdatePreview();
			}

			public void UpdatePreview()
			{
				// The preview is built from the container's result and the current model, then
				// rendered into PreviewFrame.
				ColorsPage.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}
		}
	}
}
