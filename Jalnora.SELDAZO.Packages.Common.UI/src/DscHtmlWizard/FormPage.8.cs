/*
 * Drives the "Form" step of the design-system HTML wizard. The page serves markup from
 * FormPageHtml, and its JavaScript methods under the "frm" namespace handle the panel-title and
 * label-position controls. Each accepted change is written into the shared Result's layout items,
 * and the preview is then rebuilt through UpdatePreview. OnActivate runs the same rebuild through
 * SelectItem.
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;

using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI;
using LanviRa.Utils;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Objects;
using CefSharp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : Page
	{
		public override string Description
		{
			get { return "Form"; }
		}


		public override string Html
		{
			get
			{
				return this.FormPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
			// Checks the master page on the shared Result before the preview is rebuilt from that
			// same Result; base activation runs only afterwards.
			Helpers.CheckMasterPage(this.Result);
			((JavascriptMethods)this.JavascriptMethodsClass).SelectItem();
			base.OnActivate();
		}
		/// <summary>
		/// Option list for the label-position control, taken from the DescriptionLayoutValue enum;
		/// fieldLabelPositionChanged parses the chosen string back with Enum.TryParse.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> LabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "frm";
			public WebPage Parent { set { this.Page = (FormPage)value; } }

			public void SelectItem()
			{
				// The wait markup goes into the preview frame first, so the frame has content
				// while UpdatePreview composes the real preview.
				this.Page.SetWaitHtml(this.Page.PreviewFrame);
				this.UpdatePreview();
			}

			private void UpdatePreview()
			{
				// When there is no NonGridSampleLayout, the null-conditional yields null for both
				// the placeholder object and the "General" sample instead of throwing.
				this.Page.Result.PreviewProvider.ObjectInContentPlaceHolder = this.Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
				this.Page.Result.PreviewProvider.ClearSampleComponents();
				this.Page.Result.PreviewProvider.AddSampleComponent("General", this.Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));

				this.Page.SetHtml(Helpers.GetPreviewHtml(this.Page.Result), this.Page.PreviewFrame);
			}

			public void showPanelTitleChanged(bool value)
			{
				// If the value is unchanged, the write and the preview rebuild are both skipped.
				if (this.Page.Result.LayoutItems.showPanelTitle.Value != value)
				{
					this.Page.Result.LayoutItems.showPanelTitle.Value = value;

					this.UpdatePreview();
				}
			}

			public void fieldLabelPositionChanged(string position)
			{
				DescriptionLayoutValue newPos;
				// A string that does not parse is ignored, and the layout item and saved setting
				// keep their values.
				if (!Enum.TryParse(position, out newPos))
					return;

				if (this.Page.Result.LayoutItems.fieldLabelPosition.Value != newPos)
				{
					this.Page.Result.LayoutItems.fieldLabelPosition.Value = newPos;

					// Also stores the choice, as the enum member name, in the shared
					// WebPanelDesignerSettings instance, outside this wizard's Result.
					WebPanelDesignerSettings.Instance.DescriptionsLayout = this.Page.Result.LayoutItems.fieldLabelPosition.Value.ToString();

					this.UpdatePreview();
				}
			}
		}
	}
}
