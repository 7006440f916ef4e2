/*
 * Drives a wizard page for form layout settings. Activation checks the master page, shows a wait
 * placeholder in the preview frame and then rebuilds the preview from the shared Result.
 * Script-callable methods under the "frm" namespace change layout options on that Result and
 * redraw the preview only when a value actually changes.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.Resolvers;

using LanviRa.KBUtilities.DesignSystemConfiguration;

using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class FormPage : Page
    {
        public override string Description => "Form";
        public override string Html => FormPageHtml.Html;

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            JavascriptMethodsClass.SelectItem();
            base.OnActivate();
        }

        /// <summary>
        /// These enum member names are the strings that fieldLabelPositionChanged later parses back
        /// with Enum.TryParse.
        /// </summary>
        public IEnumerable<string> LabelsPositions => EnumUtils.InEnum(typeof(DescriptionLayoutValue));
        
        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string               JsNamespace { get { return "frm"; } }
            public LanviRa.Utils.UI.Controls.WebPage Parent
            {
                get { return (LanviRa.Utils.UI.Controls.WebPage)Page; }
                // The setter accepts only a FormPage; any other WebPage makes the cast throw
                // InvalidCastException.
                set { Page = (FormPage)(object)value; }
            }

            public void SelectItem()
            {
                // The wait markup shows until UpdatePreview replaces it with the rendered preview.
                Page.SetWaitHtml(Page.PreviewFrame);
                UpdatePreview();
            }

            private void UpdatePreview()
            {
                // Because of the null-conditional, a set with no NonGridSampleLayout leaves null
                // here and in the "General" sample below.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
                // Clearing first keeps exactly one "General" sample after each refresh instead of
                // piling them up.
                Page.Result.PreviewProvider.ClearSampleComponents();
                Page.Result.PreviewProvider.AddSampleComponent("General", Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            public void showPanelTitleChanged(bool value)
            {
                // Skipping equal values avoids re-rendering when the script reports the current
                // setting.
                if (Page.Result.LayoutItems.showPanelTitle.Value != value)
                {
                    Page.Result.LayoutItems.showPanelTitle.Value = value;
                    UpdatePreview();
                }
            }
            public void fieldLabelPositionChanged(string position)
            {
                // A string matching no member fails to parse, so the setting and preview stay
                // unchanged.
                if (System.Enum.TryParse(position, out DescriptionLayoutValue dl))
                {
                    if (Page.Result.LayoutItems.fieldLabelPosition.Value != dl)
                    {
                        Page.Result.LayoutItems.fieldLabelPosition.Value = dl;
                        UpdatePreview();
                    }
                }
            }
        }
    }
}
