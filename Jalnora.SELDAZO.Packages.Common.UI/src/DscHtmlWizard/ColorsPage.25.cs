/*
 * Drives the colors step of a wizard page. When activated, the page checks the master page, loads
 * the preview samples and pushes the current color scheme to its script. A nested handler then
 * takes calls from the script: scheme selection, choosing a color entry and editing a color value.
 * Each call updates the selection state held in Result and rebuilds the preview frame. A static
 * helper turns CSS rgb() or rgba() strings into hex so they match the stored values.
 */
using System.Linq;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using LanviRa.Utils.Threading;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		public ColorsPage(Result result)
			: base(result, new JavascriptMethods())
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
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);

			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			// Runs after the preview provider and color scheme are prepared, so the base
			// activation sees the updated state.
			base.OnActivate();
		}

		public static string RgbToHex(string value)
		{
			// For example, "rgba(255, 0, 128, 0.5)" yields 255, 0, 128 and "0.5", while
			// "rgb(255,0,128)" leaves group 4 empty; input that does not match is returned
			// unchanged.
			var match = System.Text.RegularExpressions.Regex.Match(value, @"rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*(?:,\s*(\d+(?:.\d+)?))?\s*\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

			if (!match.Success)
				return value;

			int red = int.Parse(match.Groups[1].Value);
			int green = int.Parse(match.Groups[2].Value);
			int blue = int.Parse(match.Groups[3].Value);
			double alpha = 1;

			if (!string.IsNullOrWhiteSpace(match.Groups[4].Value))
				alpha = double.Parse(match.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture);

			// An alpha of exactly 1 gives the six-digit form, so "rgb(255,0,128)" becomes
			// "#FF0080".
			if (alpha == 1)
				value = string.Format("#{0:X2}{1:X2}{2:X2}", red, green, blue);
			else
				value = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", red, green, blue, (int)(alpha * 255));

			return value;
		}
		
		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Assigned through the Parent setter and used by every handler method, so it must be
			/// set before any call arrives.
			/// </summary>
			private ColorsPage ColorsPage;
			/// <summary>
			/// Keeps a color change from starting while an earlier change is still rebuilding the
			/// preview.
			/// </summary>
			private SafeFlag updatingPreview;

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			public void ColorItemClicked(string colorName)
			{
				// Re-selecting the current color does nothing, which avoids rebuilding the
				// preview.
				if (colorName == ColorsPage.Result.SelectedColorSchemeColor)
				{
					return;
				}

				var item = ColorsPage.Result.SelectedColorSchemeColors.FirstOrDefault(x => x.Key == colorName);
				var value = item.Value;

				if (!value.IsEmpty)
				{
					ColorsPage.Result.SelectedColorSchemeColor = colorName;
					UpdatePreview();
				}
			}

			public void ColorItemChanged(string colorName, string value)
			{
				var item = ColorsPage.Result.SelectedColorSchemeColors.FirstOrDefault(x => x.Key == colorName);
				var itemValue = item.Value;

				if (itemValue.IsEmpty)
				{
					return;
				}

				// Normalizing to hex lets an rgb string from the script compare equal to the
				// stored hex value.
				value = RgbToHex(value);

				if (item.Value.SelectedHtmlColor == value)
				{
					return;
				}

				// The edited clone replaces the stored entry only after the re-entry guard below
				// passes.
				itemValue = item.Value.Clone();
				itemValue.SelectedHtmlColor = value;

				// While a preview update is running, the new value is dropped rather than queued.
				if (updatingPreview.Value)
				{
					return;
				}

				updatingPreview.Value = true;

				ColorsPage.Result.SelectedColorSchemeColors[item.Key] = itemValue;

				UpdatePreview();

				updatingPreview.Value = false;
			}

            public void SelectColorScheme(string colorSchemeName)
            {
				// An unchanged name, or one missing from the theme's color schemes, leaves the
				// state and the preview as they are.
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
				{
					return;
				}

				if (ColorsPage.Result.Theme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}

                SetColorScheme(colorSchemeName);
			}

			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;

				// The payload has one entry per theme color, with an empty value and disabled by
				// default.
				var colorScheme = new ColorScheme()
					{
						Id = colorSchemeName,
						Colors = new List<ColorValue>(ColorsPage.Result.Theme.ActualColors.Select(x => new ColorValue() { Id = x.Name, Value = string.Empty, Enabled = false }))
					};

				foreach(var item in colorScheme.Colors)
				{
					// Matching is done by Name. For example, with theme colors A and B and only A
					// selected as "#112233", the payload is A = "#112233" enabled and B = ""
					// disabled.
					var value = ColorsPage.Result.SelectedColorSchemeColors.Values.FirstOrDefault(x => x.Name == item.Id);

					if (value.IsEmpty)
					{
						continue;
					}

					item.Value = value.SelectedHtmlColor;
					item.Enabled = true;
				}

				var value_ = JsonConvert.SerializeObject(colorScheme);

				// Sends the serialized scheme to the page script under the event name
				// "colorSchemeChanged".
				ColorsPage.RaiseEvent("colorSchemeChanged", value_);

				UpdatePreviewNoHightlight();
			}

			private void UpdatePreview()
			{
				// A waiting placeholder is shown in the preview frame while the preview HTML is
				// built, then it is replaced.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);

				var previewHtml = Helpers.GetPreviewHTML(ColorsPage.Result);

				ColorsPage.SetHtml(previewHtml, ColorsPage.PreviewFrame);
			}

			/// <summary>
			/// Called after a scheme change, so it uses the preview builder without highlight.
			/// </summary>
			private void UpdatePreviewNoHightlight()
			{
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);

				var previewHtml = Helpers.GetPreviewHtmlNoHighlight(ColorsPage.Result);

				ColorsPage.SetHtml(previewHtml, ColorsPage.PreviewFrame);
			}

			public JavascriptMethods() : base()
			{
				updatingPreview = new SafeFlag(false);
			}

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}
            public WebPage Parent
            {
                set
                {
                    ColorsPage = (ColorsPage)value;
                }
            }

            /// <summary>
            /// Property names of these classes become the JSON keys that the script receives.
            /// </summary>
            private class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }
			}
			private class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }
			}
		}
	}
}
