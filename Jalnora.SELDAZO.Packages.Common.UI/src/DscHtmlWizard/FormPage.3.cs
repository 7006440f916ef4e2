/*
 * Shows a form preview in a wizard page and lets page script change two form layout settings. On
 * activation the page checks the master page, then shows a wait message and rebuilds the preview.
 * Each setting handler writes to Result only when the value actually changes, and only then
 * regenerates the preview HTML.
 */
using Jalnora.SELDAZO.Common.Resolvers;
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;

using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : LanviRa.Utils.UI.HtmlWizard.Page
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

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			JavascriptMethodsClass.SelectItem();
			base.OnActivate();
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "frm";

			public WebPage Parent
			{
				get
				{
					return (WebPage)Page;
				}
				set
				{
					// Casting through object means assigning a WebPage that is not a FormPage
					// throws InvalidCastException.
					Page = (FormPage)(object)value;
				}
			}

			public void SelectItem()
			{
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			/// <summary>
			/// Updates the preview.
			/// </summary>
			private void UpdatePreview()
			{
				// With no NonGridSampleLayout, the null-conditional leaves both the placeholder
				// object and the General sample null.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder =
				  Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);

				// Clearing first stops repeated rebuilds from piling up samples from earlier
				// calls.
				Page.Result.PreviewProvider.ClearSampleComponents();

				Page.Result.PreviewProvider.AddSampleComponent(
					"General",
					Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));

				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			public void showPanelTitleChanged(bool value)
			{
				if (Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					Page.Result.LayoutItems.showPanelTitle.Value = value;
					UpdatePreview();
				}
			}

			public void fieldLabelPositionChanged(string position)
			{
				DescriptionLayoutValue positionValue;
				// Unparsable strings are silently ignored; numeric strings also parse, even ones
				// matching no named value.
				if (Enum.TryParse<DescriptionLayoutValue>(position, out positionValue))
				{
					if (Page.Result.LayoutItems.fieldLabelPosition.Value != positionValue)
					{
						Page.Result.LayoutItems.fieldLabelPosition.Value = positionValue;
						UpdatePreview();
					}
				}
			}
		}

		/// <summary>
		/// Uses the same enum that fieldLabelPositionChanged parses positions into.
		/// </summary>
		public IEnumerable<string> LabelsPositions => LanviRa.Utils.EnumUtils.InEnum(typeof(DescriptionLayoutValue));
	}
}
