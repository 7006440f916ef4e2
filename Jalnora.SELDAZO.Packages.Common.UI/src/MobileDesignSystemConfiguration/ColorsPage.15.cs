/*
 * Backs the Colors step of a mobile design-system wizard, whose choices live in the container's
 * shared MobileDSCOptions object. Page script calls the nested JavascriptMethods under the
 * "colors" namespace to pick a scheme or edit a single color. Each change writes into the shared
 * options and re-renders the preview frame, and a scheme change also sends the scheme's colors
 * back to the page as JSON.
 */
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result
		{
			get
			{
				return this.MobileDSCContainer.Result;
			}
		}

		public string ThemeName
		{
			get
			{
				return this.Result.ThemeName;
			}
		}

		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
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
				return this.OptionsPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(this.Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Set through Parent, and every callback reaches the shared options through it.
			/// </summary>
			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				get { return "colors"; }
			}

			public WebPage Parent
			{
				set { ColorsPage = (ColorsPage)value; }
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
				var item = this.ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);

				//in case of error
				if (item == null) {
					UpdatePreview();
					return;
				}

				item.Value = value;
				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
			  // Clicking the scheme already selected, or a name not offered for the current theme,
			  // is ignored.
			  if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
					return;

				if (MobileDSCController.GetColorSchemes(this.ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) == null)
					return;

				SetColorScheme(colorSchemeName);
			}

			public void SetColorScheme(string colorSchemeName) // Load Colors Values
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				// Has one entry per theme color, keyed by the color's name, and the values are
				// then copied from SelectedColors rather than from a stored scheme.
				var colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(from x in MobileDSCController.GetThemeColors(ColorsPage.ThemeName)
					select new ColorValue() {
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					})
				};
				foreach (var item in colorScheme.Colors) {
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == item.Id).Value;
					item.Enabled = true;
				}

				var json = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", json); //* Defined on JS
				UpdatePreview();
			}

			public void UpdatePreview()
			{
				// Renders the whole options object against the knowledge base's current model into
				// PreviewFrame.
				this.ColorsPage.SetHtml(MobileDSCController.GetPreview(this.ColorsPage.MobileDSCContainer.Result, (UIServices.KB.CurrentModel)), this.ColorsPage.PreviewFrame);
			}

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
		}
	}
}
