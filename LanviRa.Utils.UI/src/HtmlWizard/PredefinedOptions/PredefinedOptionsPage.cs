/*
 * Presents a wizard step where the user picks one of a controller's predefined options, with a
 * long description and an HTML preview. Every frame and element name is built from the
 * controller's Namespace(), and a nested JavascriptMethods object is handed to the base class for
 * script calls. A script click by number goes through ClickPredefinedOption to
 * ChangeSelectedOption. That method shows the option's long description, rebuilds the preview and
 * records the option's Code in the shared Result through the controller. On activation the preview
 * is rebuilt from the option already stored in that Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.PredefinedOptionsWizard;

namespace LanviRa.Utils.UI.HtmlWizard.PredefinedOptions
{
    public class PredefinedOptionsPage : Page
    {
        /// <summary>
        /// Script-facing callbacks. Page is typed as object and recast to PredefinedOptionsPage on
        /// each use, so it stays null until Parent is assigned, and reading JsNamespace before then
        /// throws.
        /// </summary>
        private class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
            private object Page;
            /// <summary>
            /// Last option number accepted by ClickPredefinedOption. It starts at 0, which no valid
            /// 1-based number equals, so the first click always goes through.
            /// </summary>
            private int lastSelectedOption;
            public string JsNamespace => "PredefinedOptionsPage" + (Page as PredefinedOptionsPage).PredefinedOptionsController.Namespace();
            public Utils.UI.Controls.WebPage Parent
            {
                get
                {
                    return (Utils.UI.Controls.WebPage)Page;
                }
                set
                {
                    // The setter casts to PredefinedOptionsPage, so assigning any other WebPage
                    // throws InvalidCastException.
                    Page = (PredefinedOptionsPage)value;
                }
            }


            public void ClickPredefinedOption(int predefinedOptionNumber)
            {
                // Numbers are 1-based: with 5 options, 1 to 5 pass and 3 maps to ElementAt(2). A
                // 0, a 6 or a repeat of the last accepted number is ignored, so clicking the
                // current option again does not redo the preview. The option list is fetched from
                // the controller twice here.
                if (predefinedOptionNumber >= 1
                    && predefinedOptionNumber <= (Page as PredefinedOptionsPage).GetWizardPredefinedOptions().Count()
                    && predefinedOptionNumber != lastSelectedOption)
                {
                    lastSelectedOption = predefinedOptionNumber;
                    ChangeSelectedOption((Page as PredefinedOptionsPage).GetWizardPredefinedOptions().ElementAt(predefinedOptionNumber - 1));
                }
            }

            /// <summary>
            /// The steps run as description, then preview, then storage. The option's Code is both
            /// the preview key and the value saved in m_Result.
            /// </summary>
            public void ChangeSelectedOption(WizardPredefinedOption wizardOption)
            {
                Parent.SetText((Page as PredefinedOptionsPage).PredefinedOptionLongDescriptionControl, wizardOption.LongDescription, (Page as PredefinedOptionsPage).Container.ContentPage(Page as PredefinedOptionsPage));
                UpdatePreview((Page as PredefinedOptionsPage).m_Result, wizardOption.Code);
                (Page as PredefinedOptionsPage).PredefinedOptionsController.SetSelectedOption((Page as PredefinedOptionsPage).m_Result, wizardOption.Code);
            }

            public void UpdatePreview(Result result, string option)
            {
                PredefinedOptionsPage page = Page as PredefinedOptionsPage;
                if (page != null && page.PreviewFrame != null)
                {
                    // The iframe is switched to the Processing static page before the controller
                    // builds the preview HTML and it is written into the same frame.
                    Utils.UI.Controls.WebBrowser.LoadURLInIframe(page.PreviewFrame, Utils.UI.Controls.WebPage.StaticPages.Processing);
                    page.SetHtml(page.PredefinedOptionsController.GetPreviewHtml(result, option), page.PreviewFrame);
                }
            }

            public JavascriptMethods() : base() { }
        }

        private string m_stepDescription;
        public override string Description
        {
            get
            {
                return m_stepDescription;
            }
        }

        public override string Html
        {
            get
            {
                // A new template object renders the markup on every read, so it reflects the
                // controller and Result as they are at that moment.
                return new PredefinedOptionsPageHtml(this).TransformText();
            }
        }

        private Result m_Result;
        private PredefinedOptionsController m_predefinedOptionsController;

        /// <summary>
        /// objectsExists is passed by wizards whose earlier pages choose what the options build on
        /// (the template wizard's interaction and base object); the page is then rebuilt each time it
        /// is shown instead of being loaded only once.
        /// </summary>
        public PredefinedOptionsPage(string stepDescription, PredefinedOptionsController predefinedOptionsController, Result result, bool objectsExists = false)
            : base(new JavascriptMethods())
        {
            m_stepDescription = stepDescription;
            m_predefinedOptionsController = predefinedOptionsController;
            m_Result = result;
            m_forceReload = objectsExists;
        }

        public override string CustomFrame()
        {
            return "content_" + m_predefinedOptionsController.Namespace();
        }

        /// <summary>
        /// Set once, in the constructor, from objectsExists.
        /// </summary>
        private bool m_forceReload;
        public override bool ForceReload()
        {
            return m_forceReload;
        }

        public PredefinedOptionsController PredefinedOptionsController
        {
            get
            {
                return m_predefinedOptionsController;
            }
        }

        public override string PreviewFrameName
        {
            get
            {
                return "preview_" + m_predefinedOptionsController.Namespace();
            }
        }

        public string GetAccentColorValue()
        {
            StyleObject so = m_predefinedOptionsController.GetStyleObject();
            // Tries the accent color names in order and returns the first value the controller's
            // style object gives as non-empty. Returns null if none does.
            return Constants.ColorsContants.LanviRaAccentColor_Names
                    .Select(color => so.ColorValue(color))
                    .FirstOrDefault(colorValue => !string.IsNullOrEmpty(colorValue));
        }

        public IEnumerable<WizardPredefinedOption> GetWizardPredefinedOptions()
        {
            // Not cached: each call asks the controller again with the current Result.
            return m_predefinedOptionsController.GetWizardPredefinedOptions(m_Result);
        }

        public string PredefinedOptionLongDescriptionControl
        {
            get
            {
                return "PredefinedOptionLongDescription_" + m_predefinedOptionsController.Namespace();
            }
        }

        public string GetSelectedOption()
        {
            // Reads the stored option back from the Result, not from the script object's
            // lastSelectedOption.
            return m_predefinedOptionsController.GetSelectedOption(m_Result);
        }

        public override bool SlowLoadingPage
        {
            get
            {
                return m_predefinedOptionsController.SlowLoadingOptions;
            }
        }

        public override void OnActivate()
        {
            // Only the preview is refreshed here. The long description text and lastSelectedOption
            // are left as they were.
            string initialPredefinedOption = GetSelectedOption();
            ((JavascriptMethods)JavascriptMethodsClass).UpdatePreview(m_Result, initialPredefinedOption);
            base.OnActivate();
        }
    }
}
