/*
 * Backs the Colors page of the mobile design-system settings, reading and changing the shared
 * options object held by MobileDSCContainer.Result. A nested bridge under the "colors" JavaScript
 * namespace receives clicks and edits from the page script. Setting a scheme stores its name,
 * reloads the selected colors from it, sends every theme color with its value to the script as
 * JSON, then redraws the preview.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result { get { return MobileDSCContainer.Result; } }
		public string ThemeName
		{
			get { return Result.ThemeName; }
		}
		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}
		public override string Description { get { return "Colors"; } }
		public override string Html { get { return OptionsPageHtml.Html; } }

		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		class JavascriptMethods : IJavascriptMethods
		{
			class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }
			}
			class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }
			}

			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}
			public WebPage Parent
			{
				get
				{
					return ColorsPage;
				}

				set
				{
					// Throws InvalidCastException if the parent assigned is not a ColorsPage.
					ColorsPage = (ColorsPage)value;
				}
			}

			public void ColorSchemeClicked(string colorSchemeName){
				SelectColorScheme(colorSchemeName);
			}
			public void ColorItemChanged(string colorName, string value)
			{
				var color = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
				// An unknown color name changes nothing, but the preview is still redrawn.
				if (color != null)
				{
					color.Value = value;
				}
				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Clicking the scheme already selected returns early and raises no event.
				if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
				{
					return;
				}
				else
				{
					// Names not among the theme's schemes are ignored.
					if (MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) != null)
					{
						SetColorScheme(colorSchemeName);
					}
				}
			}
			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorsPage.Result.SetColorsFromScheme();
				var scheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors =
						new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue
						{
							Id = x.Name,
							Value = string.Empty,
							Enabled = false
						}))
				};
				// Replaces the disabled, empty defaults with the value just loaded from the
				// scheme.
				foreach (ColorValue item in scheme.Colors)
				{
					item.Enabled = true;
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
				}
				// Produces an object with Id and a Colors array of Id, Value and Enabled entries.
				string value = JsonConvert.SerializeObject(scheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", value);
				UpdatePreview();
			}
			public void UpdatePreview()
			{
				ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result,
					UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}
		}
	}
}
