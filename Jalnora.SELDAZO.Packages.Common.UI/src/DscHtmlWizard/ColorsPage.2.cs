/*
 * Drives the colors step of a design system wizard. Script calls arrive through the nested
 * JavascriptMethods object, under the "colors" namespace. Each call updates the shared State held
 * in Result: the chosen color scheme, variant and base color, plus individual color overrides. The
 * page then gets back a JSON list of the resulting colors through the "colorSchemeChanged" event,
 * and the preview frame is rebuilt. OnActivate prepares the preview provider and then calls
 * SetColorScheme, so the page opens showing the current selection.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
	{
	public class ColorsPage : Page
		{
		/// <summary>
		/// OptionsPageHtml is built from this page, and the Html property simply returns its Html.
		/// </summary>
		public ColorsPage( State result )
			: base( result, new JavascriptMethods() )
			{
			OptionsPageHtml = new ColorsPageHtml( this );
			}

		/// <summary>
		/// Every member dereferences the ColorsPage field, so Parent must be assigned before any
		/// script call arrives.
		/// </summary>
		private class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
			{
			private ColorsPage ColorsPage;

			public string JsNamespace
				{
				get
					{
					return "colors";
					}
				}

			public LanviRa.Utils.UI.Controls.WebPage Parent
				{
				get
					{
					return ColorsPage;
					}
				// The cast throws InvalidCastException if the parent is any WebPage other than a
				// ColorsPage.
				set
					{
					ColorsPage = (ColorsPage)value;
					}
				}

			/// <summary>
			/// Clicking the scheme that is already selected does nothing; otherwise the current
			/// variant and base color are kept and only the scheme changes.
			/// </summary>
			public void ColorSchemeClicked( string colorSchemeName )
				{
				if( ColorsPage.Result.SelectedColorScheme == colorSchemeName )
					return;

				SelectColorScheme( colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor );
				}

			public void ColorVariantClicked( string colorVariant )
				{
				if( ColorsPage.Result.SelectedColorVariant == colorVariant )
					return;

				SelectColorScheme( ColorsPage.Result.SelectedColorScheme, colorVariant, ColorsPage.Result.SelectedBaseColor );
				}

			/// <summary>
			/// When base color selection is disabled, the clicked color also becomes the default.
			/// DefaultBaseColor is written before SelectColorScheme checks the value, so it changes
			/// even if that check then returns early.
			/// </summary>
			public void BaseColorClicked( string baseColor )
				{
				if( ColorsPage.Result.SelectedBaseColor == baseColor )
					return;

				if( !ColorsPage.Result.EnableBaseColorSelection )
					ColorsPage.Result.DefaultBaseColor = baseColor;

				SelectColorScheme( ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, baseColor );
				}

			/// <summary>
			/// Only the default is stored here; no event is raised and the preview is not rebuilt.
			/// </summary>
			public void DefaultBaseColorClicked( string baseColor )
				{
				if( ColorsPage.Result.DefaultBaseColor == baseColor )
					return;

				ColorsPage.Result.DefaultBaseColor = baseColor;
				}

			public void DefaultColorVariantClicked( string colorVariant )
				{
				if( ColorsPage.Result.DefaultColorVariant == colorVariant )
					return;

				ColorsPage.Result.DefaultColorVariant = colorVariant;
				}

			/// <summary>
			/// The incoming value goes through RgbToHex, so the comparison with the stored color
			/// uses hex form. An unchanged color returns before any preview work. When SetColorMap
			/// returns true, the whole scheme is resent to the page; the preview is rebuilt in
			/// either case.
			/// </summary>
			public void ColorItemChanged( string colorName, string value )
				{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap( colorName );

				if( colorMap == null )
					return;

				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex( value );

				if( colorMap.GetColorState( ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor ).SelectedHtmlColor == value )
					return;

				if( ColorsPage.Result.SetColorMap( colorMap, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, value ) )
					ChangeColorSchemeColors( ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor );

				UpdatePreview();
				}

			/// <summary>
			/// Restores the color's DefaultHtmlColor. If SetColorMap returns false, only a "reset"
			/// event carrying the color name is raised instead of resending the full scheme.
			/// </summary>
			public void ResetColorItem( string colorName )
				{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap( colorName );

				if( colorMap == null )
					return;

				if( colorMap.GetColorState( ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor ).IsDefaultColor )
					return;

				if( ColorsPage.Result.SetColorMap( colorMap, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, colorMap.GetColorState( ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor ).DefaultHtmlColor ) )
					ChangeColorSchemeColors( ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor );
				else
					ColorsPage.RaiseEvent( "reset", new object[] { colorName } );

				UpdatePreview();
				}

			/// <summary>
			/// An unknown scheme name, or an invalid variant or base color, makes this return
			/// silently and leaves the selection unchanged. Defaults are recomputed only when
			/// Result reports that the selected scheme is not the current one.
			/// </summary>
			private void SelectColorScheme( string colorSchemeName, string colorVariant, string baseColor )
				{
				if( ColorsPage.Result.DscTheme.ActualColorSchemes.Find( x => x.Name == colorSchemeName ) == null )
					return;

				if( !LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue( colorVariant ) )
					return;

				if( !LanviRa.Utils.DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue( baseColor ) )
					return;

				ChangeColorScheme( colorSchemeName, colorVariant, baseColor );

				if( !ColorsPage.Result.IsCurrentColorScheme )
					ColorsPage.Result.UpdateColorDefaults();

				UpdatePreview();
				}

			/// <summary>
			/// Skips the validation done by SelectColorScheme; OnActivate uses it to resend the
			/// stored selection.
			/// </summary>
			public void SetColorScheme( string colorSchemeName )
				{
				ChangeColorScheme( colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor );
				UpdatePreview();
				}

			/// <summary>
			/// The variant and base color are copied to PreviewProvider here, so the preview built
			/// afterwards by UpdatePreview uses them.
			/// </summary>
			private void ChangeColorScheme( string colorSchemeName, string colorVariant, string baseColor )
				{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				ColorsPage.Result.SelectedBaseColor = baseColor;
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ColorsPage.Result.PreviewProvider.BaseColor = ColorsPage.Result.SelectedBaseColor;

				ChangeColorSchemeColors( colorSchemeName, colorVariant, baseColor );
				}

			private void ChangeColorSchemeColors( string colorSchemeName, string variantName, string baseColor )
				{
				// Builds one entry per visible theme color, each starting disabled with an empty
				// value. An entry stays disabled when it has no color map, or when neither the map
				// nor the scheme has a version for this variant and base color.
				var cs = new ColorScheme
					{
					Id = colorSchemeName,
					Colors = new List<ColorValue>( ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).
					Select( x => new ColorValue
						{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
						} ) )
					};

				LanviRa.Utils.ColorScheme colorScheme = ColorsPage.Result.DscTheme.GetColorScheme( colorSchemeName );

				foreach( ColorValue cv in cs.Colors)
					{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap( cv.Id );

					if( colorMap == null )
						continue;

					LanviRa.Utils.HtmlColorMap.ColorState colorState = colorMap.GetColorState( variantName, baseColor );

					// When the map holds no state for this variant and base color, a state is
					// built from the scheme's own color version instead.
					if( colorState == null )
						{
						SchemeColor.ColorVersion colorVersion = colorScheme != null
							? colorScheme.GetSchemeColorVariant( colorMap.Name, variantName, baseColor )
							: null;

						if( colorVersion == null )
							continue;

						colorState = new HtmlColorMap.ColorState( colorVersion, cv.Id );
						}

					cv.Value = colorState.SelectedHtmlColor;
					cv.DefaultValue = colorState.DefaultHtmlColor;
					cv.Enabled = true;
					}

				// Newtonsoft keeps the property names Id, Colors, Value, DefaultValue and Enabled
				// as they are, so the page script must read exactly these names.
				string json = JsonConvert.SerializeObject( cs );
				ColorsPage.RaiseEvent( "colorSchemeChanged", json );
				}

			/// <summary>
			/// Re-entrancy guard: a preview request made while a preview is still being built is
			/// ignored rather than queued.
			/// </summary>
			private LanviRa.Utils.Threading.SafeFlag updatingPreview = new LanviRa.Utils.Threading.SafeFlag( false );

			private void UpdatePreview()
				{
				if( updatingPreview.Value )
					return;

				updatingPreview.Value = true;

				// The preview frame shows wait HTML first, and is then replaced with the generated
				// preview.
				ColorsPage.SetWaitHtml( ColorsPage.PreviewFrame );
				string html = Helpers.GetPreviewHtml( ColorsPage.Result );
				ColorsPage.SetHtml( html, ColorsPage.PreviewFrame );

				updatingPreview.Value = false;
				}

			private class ColorScheme
				{
				public string Id { get; set; }

				public List<ColorValue> Colors { get; set; }
				}

			private class ColorValue
				{
				public string Id { get; set; }

				public string Value { get; set; }

				public string DefaultValue { get; set; }

				public bool Enabled { get; set; }
				}
			}

		public override string Description
			{
			get
				{
				return "Colors";
				}
			}

		public override string SelectedIconName
			{
			get
				{
				return "Colors_Selected.svg";
				}
			}

		public override string UnselectedIconName
			{
			get
				{
				return "Colors_Normal.svg";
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
		/// The master page is checked first. Sample components are cleared before "General" and
		/// "SubWW" are added, so activating the page again does not duplicate them. With no sample
		/// layout, null is passed for the placeholder object and both components. SetColorScheme
		/// then sends the colors and builds the preview before the base activation runs.
		/// </summary>
		public override void OnActivate()
			{
			Helpers.CheckMasterPage( Result );
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get( LanviRa.Utils.Context.Model );
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent( "General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample( LanviRa.Utils.Context.Model ) );
			Result.PreviewProvider.AddSampleComponent( "SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample( LanviRa.Utils.Context.Model ) );

			((ColorsPage.JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme( Result.SelectedColorScheme );

			base.OnActivate();
			}

		/// <summary>
		/// The swatch for a base color is the "K2BT_Accent" map's Light variant color for that base
		/// color.
		/// </summary>
		public string GetBaseColorSampleColor( string baseColor )
			{
			return Result.GetColorMap( "K2BT_Accent" ).GetColorState( LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariantDefinition.Light, baseColor ).SelectedHtmlColor;
			}
		}
	}
