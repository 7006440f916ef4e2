/*
 * Drives the form step of the wizard. On activation it checks the master page, shows a waiting
 * placeholder and rebuilds the HTML preview from the non-grid sample of the selected layout set.
 * The nested JavascriptMethods class handles the panel-title and label-position options. It writes
 * each change into Result.LayoutItems and rebuilds the same preview, so the page and its handlers
 * share the Result state.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : Page
	{
		public override string Description
		{
			get
			{
				return "Form";
			}
		}

		public override string Html
		{
			get
			{
				return FormPageHtml.Html;
			}
		}

		#region Public methods
		/// <summary>
		/// The master page is checked before SelectItem builds the preview, and the base activation
		/// runs only after that.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			((JavascriptMethods)JavascriptMethodsClass).SelectItem();
			base.OnActivate();
		}

        /// <summary>
        /// Lists the DescriptionLayoutValue choices through EnumUtils.InEnum;
        /// fieldLabelPositionChanged parses a string back into this enum.
        /// </summary>
        public IEnumerable<string> LabelsPositions
        {
            get
            {
                return EnumUtils.InEnum(typeof(DescriptionLayoutValue));
            }
        }

		#region JavascriptMethods

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get
				{
					return "frm";
				}
			}

			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				get
				{
					return (LanviRa.Utils.UI.Controls.WebPage)Page;
				}
				set
				{
					Page = (FormPage)value;
				}
			}

			#region Public methods

			/// <summary>
			/// The wait HTML goes into the preview frame first, so it is on screen while
			/// UpdatePreview builds the real preview.
			/// </summary>
			public void SelectItem()
			{
				Page.SetWaitHtml( Page.PreviewFrame );
                UpdatePreview();
            }

            /// <summary>
            /// When the layout set has no NonGridSampleLayout, both the content-placeholder object
            /// and the General sample are null. The sample list is cleared before that single
            /// General sample is added.
            /// </summary>
            private void UpdatePreview()
            {
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder =
                    (Page.Result.SelectedWebLayoutSet.NonGridSampleLayout != null) ?
                    Page.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model) : null;
                Page.Result.PreviewProvider.ClearSampleComponents();
                Page.Result.PreviewProvider.AddSampleComponent("General",
                    (Page.Result.SelectedWebLayoutSet.NonGridSampleLayout != null) ?
                    Page.Result.SelectedWebLayoutSet.NonGridSampleLayout.FormComponentSample(Context.Model) : null);
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            /// <summary>
            /// Stores the value and rebuilds the preview only when the new value differs from the
            /// stored one.
            /// </summary>
            public void showPanelTitleChanged(bool value)
			{
				if (Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					Page.Result.LayoutItems.showPanelTitle.Value = value;
                    UpdatePreview();
				}
			}

            /// <summary>
            /// Enum.TryParse accepts an enum name or a numeric string. Input that fails to parse,
            /// or equals the current value, is ignored. Otherwise the position is stored on the
            /// result, saved as text in WebPanelDesignerSettings.Instance.DescriptionsLayout, and
            /// previewed.
            /// </summary>
            public void fieldLabelPositionChanged(string position)
			{
                DescriptionLayoutValue descriptionLayout;
                if (Enum.TryParse<DescriptionLayoutValue>(position, out descriptionLayout) && Page.Result.LayoutItems.fieldLabelPosition.Value != descriptionLayout)
                {
                    Page.Result.LayoutItems.fieldLabelPosition.Value = descriptionLayout;
                    WebPanelDesignerSettings.Instance.DescriptionsLayout = Page.Result.LayoutItems.fieldLabelPosition.Value.ToString();
                    UpdatePreview();
				}
			}
			#endregion
		}
		#endregion
		#endregion
	}
}
