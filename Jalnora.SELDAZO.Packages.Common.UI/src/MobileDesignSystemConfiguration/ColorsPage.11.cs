/*
 * Runs a colors configuration page that reads the current options and theme from the container and
 * renders HTML through its companion HTML builder. Script callbacks under the "colors" namespace
 * pick a color scheme or edit one color. Picking a scheme stores its name, sends the theme's
 * colors with their selected values to the page as JSON, and refreshes the preview. Editing a
 * color updates the matching entry and then refreshes the preview.
 */
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;

using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public partial class ColorsPage : Page
	{
		public MobileDSCOptions Result
		{
			get { return MobileDSCContainer.Result; }
		}

		public string ThemeName
		{
			get { return Result.ThemeName; }
		}

		public ColorsPage(Container container)
			: base(container, new JavascriptMethods())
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
				return OptionsPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private partial class JavascriptMethods : IJavascriptMethods
		{
			public string JsNamespace
			{
				get { return "colors"; }
			}

			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				// The assigned page must be a ColorsPage, or the cast throws.
				set { this.ColorsPage = (ColorsPage)value; }
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			public void ColorItemClicked(string colorName)
			{
			}

			public void ColorItemChanged(string colorName, string value)
			{
				// An unknown color name changes nothing, but the preview is still refreshed.
				var colorValue = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);

				if (colorValue != null)
				{
					colorValue.Value = value;
				}

				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Reselecting the current scheme, or naming one the theme does not offer, returns
				// before any event or preview refresh.
				if ((colorSchemeName == ColorsPage.Result.ColorSchemeName) ||
					(MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) == null))
				{
					return;
				}

				SetColorScheme(colorSchemeName);
			}

			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;

				ColorScheme colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>
					(
						MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false })
					)
				};

				foreach (var item in colorScheme.Colors)
				{
					// Each theme color takes the value of the selected color with the same name.
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}

				string colorSchemeJson = JsonConvert.SerializeObject(colorScheme);

				ColorsPage.RaiseEvent("colorSchemeChanged", colorSchemeJson);

				UpdatePreview();
			}

			public void UpdatePreview()
			{
				// The preview is built from the whole options result and the current model, then
				// written into the preview frame.
				ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result, Jalnora.Architecture.UI.Framework.Services.UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}

			private partial class ColorScheme
			{
				public ColorScheme()
				{
				}
			}

			private partial class ColorValue
			{
				public ColorValue()
				{
				}
			}
		}
	}
}
