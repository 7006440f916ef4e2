/*
 * Runs the wizard's "Form" page, whose HTML comes from FormPageHtml and whose preview frame shows
 * the selected web layout set's non-grid sample. On activation it shows wait HTML in the preview
 * frame, then rebuilds the preview. Script callbacks change the panel-title and label-position
 * choices in the shared Result, rebuilding the preview only when a value really changes.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Objects;
using Page = LanviRa.Utils.UI.HtmlWizard.Page;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : Page
	{
		public override string Description { get => "Form"; }

		public override string Html { get => this.FormPageHtml.Html; }

		public override void OnActivate()
		{
			// Runs before SelectItem, so the preview is built from Result after this check.
			Helpers.CheckMasterPage(Result);
			((JavascriptMethods)this.JavascriptMethodsClass).SelectItem();

			base.OnActivate();
		}

		/// <summary>
		/// Enum names of DescriptionLayoutValue, the same text that Enum.TryParse in
		/// fieldLabelPositionChanged turns back into a value.
		/// </summary>
		public IEnumerable<string> LabelsPositions { get => EnumUtils.InEnum(typeof(DescriptionLayoutValue)); }

		partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get => "frm"; }	

			public WebPage Parent { get => (WebPage)this.Page; set => this.Page = (FormPage)value; }
		
			public void SelectItem()
			{
				// The wait HTML stays visible until UpdatePreview replaces it with SetHtml in the
				// same frame.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				this.UpdatePreview();
			}

			private void UpdatePreview()
			{
				// With no NonGridSampleLayout, the ?. makes both the placeholder object and the
				// sample component null.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
				// Clearing first keeps repeated updates from piling up samples.
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.Result.PreviewProvider.AddSampleComponent("General", (WebPanel)Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			public void showPanelTitleChanged(bool value)
			{
				// An unchanged value skips the costly preview rebuild.
				if (Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					Page.Result.LayoutItems.showPanelTitle.Value = value;
					UpdatePreview();
				}
			}

			public void fieldLabelPositionChanged(string position)
			{
				// A name that does not parse is silently ignored.
				if (Enum.TryParse(position, out DescriptionLayoutValue value))
				{
					if (Page.Result.LayoutItems.fieldLabelPosition.Value != value)
					{
						Page.Result.LayoutItems.fieldLabelPosition.Value = value;
						// Also stored, as text, in the WebPanelDesignerSettings singleton, besides
						// Result.
						WebPanelDesignerSettings.Instance.DescriptionsLayout = Page.Result.LayoutItems.fieldLabelPosition.Value.ToString();
						UpdatePreview();
					}
				}
			}
		}
	}
}
