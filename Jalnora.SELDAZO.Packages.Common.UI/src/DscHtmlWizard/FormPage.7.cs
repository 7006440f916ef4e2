/*
 * Form-layout page of the HTML wizard: activation runs the master-page check on Result, then asks
 * its JavaScriptMethods helper to refresh the preview. SelectItem shows wait HTML in the preview
 * frame, and UpdatePreview then rebuilds it from Result's selected layout set and layout items.
 * The JavaScript-facing handlers (namespace "frm") write a new panel-title or label-position value
 * into Result.LayoutItems and rebuild the preview only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;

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
                return FormPageHtml.Html;
            }
        }

        public override void OnActivate()
        {
            // The master-page check on Result runs before the preview is rebuilt from that same
            // Result.
            Helpers.CheckMasterPage(Result);
            ((JavascriptMethods)JavascriptMethodsClass).SelectItem();

            base.OnActivate();
        }

        public System.Collections.Generic.IEnumerable<string> LabelsPositions
        {
            get
            {
                // Names of DescriptionLayoutValue members; these strings are what
                // fieldLabelPositionChanged later parses back with Enum.TryParse.
                return EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue));
            }
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "frm";
            public WebPage Parent { set { Page = (FormPage)value; } }

            public void SelectItem()
            {
                // The wait HTML fills the preview frame until UpdatePreview replaces it via
                // SetHtml on the same frame.
                Page.SetWaitHtml(Page.PreviewFrame);            
                UpdatePreview();
            }
        
            private void UpdatePreview()
            {
                // When NonGridSampleLayout is null, ?. leaves the placeholder object and the
                // "General" sample as null instead of throwing.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
                // Clearing first keeps repeated refreshes from stacking extra sample components.
                Page.Result.PreviewProvider.ClearSampleComponents();
                Page.Result.PreviewProvider.AddSampleComponent("General", Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }
                       
            public void showPanelTitleChanged(bool value)
            {
                // An unchanged value returns early, so there is no preview rebuild.
                if (Page.Result.LayoutItems.showPanelTitle.Value == value)
                {
                    return;
                }
                Page.Result.LayoutItems.showPanelTitle.Value = value;
                UpdatePreview();
            }

            public void fieldLabelPositionChanged(string position)
            {
                // Unparseable text is ignored; Enum.TryParse also accepts numeric strings, so "1"
                // parses even without a member name.
                if (!Enum.TryParse(position, out Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue enumPosition))
                {
                    return;
                }

                if (Page.Result.LayoutItems.fieldLabelPosition.Value == enumPosition)
                {
                    return;
                }

                Page.Result.LayoutItems.fieldLabelPosition.Value = enumPosition;
                // The enum name is also stored in the designer settings singleton, so the choice
                // is kept beyond this wizard's Result.
                WebPanelDesignerSettings.Instance.DescriptionsLayout = Page.Result.LayoutItems.fieldLabelPosition.Value.ToString();

                UpdatePreview();
            }
        }
    }
}
