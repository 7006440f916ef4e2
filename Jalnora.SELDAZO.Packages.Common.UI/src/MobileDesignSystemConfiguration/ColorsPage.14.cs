/*
 * Runs a wizard page for picking a mobile theme's color scheme and editing its individual colors.
 * All state lives in the container's shared options, read through Result. Browser callbacks reach
 * the nested JavascriptMethods object. It writes into those options, sends the page script a JSON
 * snapshot of the scheme and re-renders the preview frame.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public partial class ColorsPage : Page
	{
		public MobileDSCOptions Result
		{
			get
			{
				return MobileDSCContainer.Result;
			}
		}

		public string ThemeName
		{
			get
			{
				return Result.ThemeName;
			}
		}

		public ColorsPage(Container container)
			 : base(container, new JavascriptMethods())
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

		/// <summary>
		/// This calls SetColorScheme directly rather than SelectColorScheme, so the current scheme
		/// is pushed to the page script even though it has not changed.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get { return "colors"; }
			}
			public WebPage Parent
			{
				set
				{
					// The cast throws if the parent is not a ColorsPage.
					ColorsPage = (ColorsPage)value;
				}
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
				// The namespace-qualified name is needed because, inside this class, the simple
				// name ColorValue refers to the nested private class.
				Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.ColorValue c = ColorsPage.Result.SelectedColors.FirstOrDefault(x => (x.Name == colorName));
				if (c != null)
				{
					c.Value = value;
				}
				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Reselecting the current scheme, or naming one the theme does not offer, changes
				// nothing and raises no event.
				if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
				{
					return;
				}
				if (MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}
				SetColorScheme(colorSchemeName);
			}

			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				// This builds one entry per theme color, keyed by its name. The loop below then
				// copies each value from the selected colors and enables every entry.
				ColorScheme colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};
				foreach (var item in colorScheme.Colors)
				{
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => (x.Name == item.Id)).Value;
					item.Enabled = true;
				}
				// The scheme is serialized to JSON because it reaches the page script as a single
				// string event argument.
				string search = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", search);
				UpdatePreview();
			}

			public void UpdatePreview()
			{
				ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result, Jalnora.Architecture.UI.Framework.Services.UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}

			private partial class ColorScheme
			{
			}

			private partial class ColorValue
			{
			}
		}
	}
}
