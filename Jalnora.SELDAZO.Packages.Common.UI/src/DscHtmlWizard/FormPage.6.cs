/*
 * Wizard page that previews a sample form. Activation checks the master page and renders the
 * preview. The JavaScript callbacks in the frm namespace write the label-position and panel-title
 * choices into Result.LayoutItems, rebuilding the preview only when a value changes.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa;
using LanviRa.Utils;
using Jalnora.SELDAZO.Packages.Common.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class FormPage : Page
	{
		public override string Description => "Form";

		public override string Html=>FormPageHtml.Html;

		public override void OnActivate()
		{
			// The master page is checked before the preview is built from Result, and base
			// activation runs last.
			Helpers.CheckMasterPage(Result);
			((JavascriptMethods)JavascriptMethodsClass).SelectItem();
			base.OnActivate();
		}

		/// <summary>
		/// Options for the label-position control, built from the DescriptionLayoutValue enum type.
		/// </summary>
		public IEnumerable<string> LabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			public string JsNamespace => "frm";

			public LanviRa.Utils.UI.Controls.WebPage Parent { get => Page; set => Page=(FormPage) value; }

			public void SelectItem()
			{
				// The wait markup is shown first, then UpdatePreview replaces it with the rendered
				// preview.
				Page.SetWaitHtml(Page.PreviewFrame);
				UpdatePreview();
			}

			private void UpdatePreview()
			{
				// With no non-grid sample layout, both the placeholder object and the General
				// sample become null.
				Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
				// Clearing first keeps repeated updates from piling up sample components.
				Page.Result.PreviewProvider.ClearSampleComponents();
				Page.Result.PreviewProvider.AddSampleComponent("General",Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			public void showPanelTitleChanged(bool value)
			{
				// The value is always stored, but the preview is rebuilt only when it differed.
				bool changedValue = Page.Result.LayoutItems.showPanelTitle.Value!=value;
				Page.Result.LayoutItems.showPanelTitle.Value = value;
				if (changedValue)
					UpdatePreview();
			}

			public void fieldLabelPositionChanged(string position)
			{
				bool changedValue;
				DescriptionLayoutValue d = default;
				// Unparseable text leaves changedValue false and returns early. Enum.TryParse here
				// is case-sensitive and also accepts numeric strings.
				changedValue = Enum.TryParse(position,out d);
				changedValue = changedValue && Page.Result.LayoutItems.fieldLabelPosition.Value!=d;
				if (!changedValue)
					return;
				Page.Result.LayoutItems.fieldLabelPosition.Value = d;
				
				// The new position is also written to the designer settings as the enum member
				// name.
				Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.DescriptionsLayout = Page.Result.LayoutItems.fieldLabelPosition.Value.ToString();
				UpdatePreview();
			}
		}
	}
}
