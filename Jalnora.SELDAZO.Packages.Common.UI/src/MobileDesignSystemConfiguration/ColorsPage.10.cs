/*
 * Backs the Colors page of the mobile design system options, exposing JavaScript handlers under
 * the colors namespace. The page and its handlers read and change the options held by the page's
 * container. Choosing a scheme resets the selected colors, sends every theme color with its value
 * to the script as a colorSchemeChanged event, and then rebuilds the preview. Editing one color
 * only updates that value and rebuilds the preview.
 */
using LanviRa.Utils.UI.Controls;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using System.Linq;
using Newtonsoft.Json;
using Jalnora.Architecture.UI.Framework.Services;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		/// <summary>
		/// Every read goes through MobileDSCContainer.Result, so the page keeps no copy of its own.
		/// </summary>
		public MobileDSCOptions Result
		{
			get
			{
				MobileDSCOptions result = null;
				{
					result = MobileDSCContainer.Result;
				}
				return result;
			}
		}

		public string ThemeName { get { return Result.ThemeName; } }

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
				string result = string.Empty;
				{
					result = ((ColorsPageHtml)OptionsPageHtml).Html;
				}
				return result;
			}
		}

		/// <summary>
		/// Calls SetColorScheme directly rather than SelectColorScheme, so the stored scheme is
		/// applied and sent to the script even though its name has not changed.
		/// </summary>
		public override void OnActivate()
		{
			{
				((JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
				base.OnActivate();
			}
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace { get { return "colors"; } }

			public WebPage Parent
			{
				get
				{
					WebPage _result_;

					{
						_result_ = this.ColorsPage;
					}

					return _result_;
				}

				set
				{
					this.ColorsPage = (ColorsPage)value;
				}
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				{
					SelectColorScheme(colorSchemeName);
				}
			}

			public void ColorItemChanged(string colorName, string value)
			{
				// An unknown color name changes nothing, but the preview is still rebuilt.
				var color = this.ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
				if (color != null)
				{
					{
						color.Value = value;
					}
				}

				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Clicking the current scheme, or a name missing from the theme's schemes, does
				// nothing, so colors the user edited stay as they are.
				if (this.ColorsPage.Result.ColorSchemeName != colorSchemeName)
				{
					if (MobileDSCController.GetColorSchemes(this.ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) != null)
					{
						{
							SetColorScheme(colorSchemeName);
						}
					}
				}

			}

			public void SetColorScheme(string colorSchemeName)
			{
				// Starts with one entry per theme color, each empty and disabled; the loop below
				// fills in each value and enables it.
				ColorScheme colorScheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(this.ColorsPage.ThemeName).Select(x => new ColorValue
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};

				this.ColorsPage.Result.ColorSchemeName = colorSchemeName;
				// The loop below reads SelectedColors after this call, so the values sent are the
				// ones present once the scheme is applied.
				this.ColorsPage.Result.SetColorsFromScheme();

				foreach (var item in colorScheme.Colors)
				{
					{
						item.Value = this.ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
						item.Enabled = true;
					}
				}

				var colorSchemeJson = JsonConvert.SerializeObject(colorScheme);

				this.ColorsPage.RaiseEvent("colorSchemeChanged", colorSchemeJson);

				UpdatePreview();
			}

			public void UpdatePreview()
			{
				// Regenerates the whole preview from the current options and model and puts it
				// into PreviewFrame.
				this.ColorsPage.SetHtml(MobileDSCController.GetPreview(this.ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), this.ColorsPage.PreviewFrame);
			}

			private class ColorScheme
			{
				public string Id;
				public List<ColorValue> Colors;
			}

			private class ColorValue
			{
				public string Id;
				public string Value;
				public bool Enabled;
			}
		}
	}
}
