/*
 * Drives the form step of the wizard, where the choices to show the panel title and where field
 * labels sit are turned into a live preview. Activation checks the master page and then renders a
 * first preview through the same routine the page script calls on selection. The nested
 * JavascriptMethods handlers, called from the page script, write into the shared
 * Result.LayoutItems. They rebuild the preview only when a value actually changes.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using LanviRa.ResourcesService;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class FormPage : LanviRa.Utils.UI.HtmlWizard.Page
    {

        public override string Description => "Form";

        public override string Html => FormPageHtml.Html;

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            ((JavascriptMethods)JavascriptMethodsClass).SelectItem();

            base.OnActivate();
        }

        public IEnumerable<string> LabelsPositions => EnumUtils.InEnum(typeof(Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue));

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "frm";

            public WebPage Parent { set { Page = (FormPage)value; } }

            /// <summary>
            /// Called by JS when the user selects an element.
            /// </summary>
            public void SelectItem()
            {
                // The wait content goes into the preview frame first, because UpdatePreview
                // rebuilds the sample layout before replacing it.
                Page.SetWaitHtml(Page.PreviewFrame);

                UpdatePreview();
            }


            //Called by JS
            public void showPanelTitleChanged(bool value)
            {
                // Returning on an unchanged value avoids a needless preview rebuild.
                if (Page.Result.LayoutItems.showPanelTitle.Value == value)
                    return;// nothing to do

                Page.Result.LayoutItems.showPanelTitle.Value = value;

                UpdatePreview();
            }
      
            //Called by JS
            public void fieldLabelPositionChanged(string position)
            {
                Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue newValue;

                // A string that doesn't parse as a DescriptionLayoutValue is ignored, so the
                // layout and the settings stay as they were.
                if (!System.Enum.TryParse(position, out newValue))
                    return;

                if (Page.Result.LayoutItems.fieldLabelPosition.Value == newValue)
                    return; //nothing to do

                Page.Result.LayoutItems.fieldLabelPosition.Value = newValue;

                // The new position is also stored as text in the designer settings, so the choice
                // is kept outside this wizard's Result as well.
                WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.Instance.DescriptionsLayout = Page.Result.LayoutItems.fieldLabelPosition.Value.ToString();

                UpdatePreview();
            }
        

            private void UpdatePreview()
            {
                // With no NonGridSampleLayout, the null-conditional calls give null for both the
                // placeholder object and the General sample.
                Page.Result.PreviewProvider.ObjectInContentPlaceHolder = Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
                // Clearing first keeps repeated updates from adding more than one General sample
                // component.
                Page.Result.PreviewProvider.ClearSampleComponents();
                Page.Result.PreviewProvider.AddSampleComponent("General", Page.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
                // The full preview is built from Result into the preview frame, replacing the wait
                // content that SelectItem set.
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

        }
    }
}
