/*
 * Drives the "Form" step of the design-system HTML wizard: the page's script calls the nested
 * JavascriptMethods under the "frm" namespace to change the panel-title flag or the field-label
 * position, and each accepted change is stored on the shared Result and followed by a rebuild of
 * the preview frame. Activating the page checks the master page and then forces the same preview
 * rebuild, so the frame matches Result whenever the step is shown.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using static LanviRa.Utils.UI.Controls.WebPage;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.Helpers;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : Page
	{
		private partial class JavascriptMethods : IJavascriptMethods
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectItem()
			{
				// The wait content goes into the preview frame first, so it shows while
				// UpdatePreview builds the new HTML.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);

				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				// Both sample calls use ?. so a layout set without a non-grid sample layout gives
				// a null placeholder object and a null "General" component.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
				// Clearing first stops repeated refreshes from stacking up duplicate "General"
				// samples.
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.Result.PreviewProvider.AddSampleComponent("General", Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));

				this.Page.SetHtml(Helpers.GetPreviewHtmlNoHighlight(Page.Result), this.Page.PreviewFrame);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void showPanelTitleChanged(bool value)
			{
				// An unchanged value returns early, so repeated script events don't re-render the
				// preview.
				if (Page.Result.showPanelTitle.Value != value)
				{
					Page.Result.showPanelTitle.Value = value;
					UpdatePreview();
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void fieldLabelPositionChanged(string position)
			{
				DescriptionLayoutValue enumValue;

				// Strings that don't parse to DescriptionLayoutValue are ignored, leaving Result,
				// the settings and the preview unchanged.
				if (System.Enum.TryParse<DescriptionLayoutValue>(position, out enumValue))
				{
					if (Page.Result.fieldLabelPosition.Value != enumValue)
					{
						Page.Result.fieldLabelPosition.Value = enumValue;

						// Also stores the position in the designer settings, as the enum member's
						// name.
						WebPanelDesignerSettings.Instance.DescriptionsLayout = Page.Result.fieldLabelPosition.Value.ToString();

						UpdatePreview();
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods() { }

			public string JsNamespace { [MethodImpl(MethodImplOptions.NoInlining)] get { return "frm"; } }
			/// <summary>
			/// The cast throws InvalidCastException if the parent is any page other than a
			/// FormPage.
			/// </summary>
			public WebPage Parent { [MethodImpl(MethodImplOptions.NoInlining)] set { this.Page = (FormPage) value; } }
		}

		public override string Description { [MethodImpl(MethodImplOptions.NoInlining)] get { return "Form"; } }

		public override string Html { [MethodImpl(MethodImplOptions.NoInlining)] get { return FormPageHtml.Html; } }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// The master page is checked before SelectItem reads Result to build the preview.
			Helpers.CheckMasterPage(Result);
			((JavascriptMethods)JavascriptMethodsClass).SelectItem();

			base.OnActivate();
		}

		public IEnumerable<string> LabelsPositions
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Provides the label-position choices from EnumUtils.InEnum over the same enum
				// that fieldLabelPositionChanged parses.
				return EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue));
			}
		}
	}
}
