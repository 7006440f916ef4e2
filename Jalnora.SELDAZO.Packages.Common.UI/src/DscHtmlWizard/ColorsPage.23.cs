/*
 * Lets the user pick a color scheme and edit single colors in an HTML wizard, storing the choice
 * in the shared Result and re-rendering a preview. Browser calls go to the nested
 * JavascriptMethods object under the "colors" namespace. Its handlers update Result, copy colors
 * into config items, send the scheme to the page as JSON through a "colorSchemeChanged" event, and
 * refresh the preview frame. Activation sets up the preview sample components before it sends the
 * selected scheme.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using System.Collections.Generic;
	using System.Linq;

	using Jalnora.Architecture.Common.Diagnostics;
	using Jalnora.Packages.Patterns.Resources;

	using LanviRa.Resources.UI;

	using LanviRa.Utils;
	using LanviRa.Utils.ColorHandling;
	using LanviRa.Utils.DesignSystemCfg;
	using LanviRa.Utils.Diagnostics;
	using LanviRa.Utils.Threading;
	using LanviRa.Utils.UI.Controls;

	using Newtonsoft.Json;

	public class ColorsPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		public ColorsPage(Result result)
			: base(result, new JavascriptMethods())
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
				return ((ColorsPageHtml)OptionsPageHtml).Html;
			}
		}

		/// <summary>
		/// The master page is checked and the preview samples are set before SetColorScheme runs,
		/// so the first preview is built from this page's sample layout.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = this.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

			base.OnActivate();
		}

		private class JavascriptMethods : IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			/// <summary>
			/// Stops a new preview render from starting while one is already running.
			/// </summary>
			public SafeFlag updatingPreview = new SafeFlag(false);

			public string JsNamespace
			{
				get { return "colors"; }
			}

			/// <summary>
			/// The cast means a parent of any other WebPage type throws InvalidCastException.
			/// </summary>
			public WebPage Parent
			{
				set { ColorsPage = (ColorsPage)value; }
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			/// <summary>
			/// A color name with an empty map is ignored. The value is converted to hex before the
			/// comparison, so the same color sent in rgb form does not trigger a re-render.
			/// </summary>
			public void ColorItemChanged(string colorName, string value)
			{
				var colorMap = ColorsPage.Result.GetColorMap(colorName);

				HtmlColorMap theColorMap;

				if (colorMap.IsEmpty)
					return;

				value = ColorHandling.Helpers.RgbToHex(value);

				if (colorMap.SelectedHtmlColor == value)
					return;

				// The map is cloned and the clone is stored, so the existing map object is not
				// changed in place.
				theColorMap = colorMap.Clone();
				theColorMap.SelectedHtmlColor = value;
				ColorsPage.Result.SelectedColorSchemeColors[colorName] = theColorMap;

				SynchColorSizableItemd();
				UpdatePreview();
			}

			/// <summary>
			/// Does nothing if the scheme is already selected or is not one of the theme's
			/// ActualColorSchemes. For the current scheme, the sizable items go back to their
			/// defaults; otherwise they take the scheme's colors.
			/// </summary>
			public void SelectColorScheme(string colorSchemeName)
			{
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;

				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;

				ChangeColorScheme(colorSchemeName);

				if (ColorsPage.Result.IsCurrentColorScheme)
					ColorsPage.Result.DscTheme.RestoreSizableColorItemsDefaults();
				else
					SynchColorSizableItemd();

				UpdatePreview();
			}

			/// <summary>
			/// Sets both Value and DefaultValue, so the mapped color becomes the item's new
			/// baseline. Items with no variable id or an empty map are left alone.
			/// </summary>
			private void SynchColorSizableItemd()
			{
				foreach (var item in ColorsPage.Result.ColorCfgItems)
				{
					if (item.ActualVariableId == null)
						continue;

					var colorMap = ColorsPage.Result.GetColorMap(item.ActualVariableId);

					if (colorMap.IsEmpty)
						continue;

					item.CfgProperty.Value = colorMap.SelectedHtmlColor;
					item.CfgProperty.DefaultValue = item.CfgProperty.Value;
				}
			}


			/// <summary>
			/// Unlike SelectColorScheme, this skips the checks, so it always sends the scheme and
			/// refreshes.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName);
				UpdatePreview();
			}

			private void ChangeColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				// Makes one entry per theme color, disabled with an empty value. The loop below
				// fills in and enables only the colors that have a non-empty map.
				var colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorsPage.JavascriptMethods.ColorValue>(
							 from x in ColorsPage.Result.DscTheme.ActualColors
							 select new ColorValue()
							 {
								 Id = x.Name,
								 Value = string.Empty,
								 Enabled = false
							 }
							 )
				};

				foreach (var item in colorScheme.Colors)
				{
					var colorMap = ColorsPage.Result.GetColorMap(item.Id);
					if (colorMap.IsEmpty)
						continue;
					item.Value = colorMap.SelectedHtmlColor;
					item.Enabled = true;
				}

				var test = JsonConvert.SerializeObject(colorScheme);

				ColorsPage.RaiseEvent("colorSchemeChanged", test);
			}

			private void UpdatePreview()
			{
				if (updatingPreview.Value)
					return;

				updatingPreview.Value = true;
				// A wait placeholder is shown while GetPreviewHtml builds the preview.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				var s = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(s, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			/// <summary>
			/// Gives the shape of the JSON payload sent with colorSchemeChanged.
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
