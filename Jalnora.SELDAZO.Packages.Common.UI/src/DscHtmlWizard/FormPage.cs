/*
 * Builds the "Form" step of a layout wizard, which previews the form sample of the selected web
 * layout set. Activating the page shows a wait screen in the preview frame, then renders the
 * preview. Script callbacks in the "frm" namespace change the shared wizard state's layout items
 * and render the preview again. The nested methods object reaches the page through Parent.
 */
using static LanviRa.Utils.UI.Controls.WebPage;
using WebPage = LanviRa.Utils.UI.Controls.WebPage;
using System.Collections.Generic;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Preview;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : Page
	{
		// The page takes the wizard's state like its siblings.
		public FormPage(State result) : base(result, new JavascriptMethods()) { }

		// The page's template, which Html reads.
		private FormPageHtml FormPageHtml => new FormPageHtml(this);

		#region Overriden Methods

		public override string Description
		{
			get { return "Form"; }
		}

		public override string Html
		{
			get { return FormPageHtml.Html; }
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			((JavascriptMethods)JavascriptMethodsClass).SelectItem();
			base.OnActivate();
		}

		public IEnumerable<string> LabelsPositions
		{
			get { return EnumUtils.InEnum(typeof(DescriptionLayoutValue)); }
		}

		private partial class JavascriptMethods : IJavascriptMethods
		{
			// The page the script methods serve, set through Parent and read by every method.
			private FormPage Page;
			public string JsNamespace
			{
				get { return "frm"; }
			}

			public WebPage Parent
			{
				get { return this.Page; }
				// The cast throws InvalidCastException if the parent is not a FormPage.
				set { this.Page = (FormPage)value; }
			}

			public void SelectItem()
			{
				// The wait screen stays in the preview frame until UpdatePreview replaces it with
				// the rendered preview.
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				// If the set has no non-grid sample layout, the null-conditional passes null both
				// here and as the "General" sample.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
				// Clearing first keeps samples from earlier renders from piling up.
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.Result.PreviewProvider.AddSampleComponent("General", Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			public void showPanelTitleChanged(bool value)
			{
				// Returning on an unchanged value skips a needless render of the preview.
				if (Page.Result.LayoutItems.showPanelTitle.Value == value)
					return;
				Page.Result.LayoutItems.showPanelTitle.Value = value;
				UpdatePreview();
			}

			public void fieldLabelPositionChanged(string position)
			{
				DescriptionLayoutValue fieldLabelPosition;

				// Strings that do not parse are ignored, so the state and the preview stay as they
				// were.
				if (!Enum.TryParse(position, out fieldLabelPosition))
					return;

				if (Page.Result.LayoutItems.fieldLabelPosition.Value == fieldLabelPosition)
					return;

				Page.Result.LayoutItems.fieldLabelPosition.Value = fieldLabelPosition;
				UpdatePreview();
			}
		}

		#endregion
	}
}
