// The form page's template (FormPage renders it): the panel title and the position of the field labels.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class FormPageHtml : DscPageHtmlBase
    {
        public FormPage Page { get; }

        public FormPageHtml(FormPage formPage)
        {
            Page = formPage;
        }

        public string Html
        {
            get
            {
                GenerationEnvironment = null;
                return TransformText();
            }
        }

        public virtual string TransformText()
        {
            WriteStart(Page, string.Empty);
            WriteCheck(Page, "showPanelTitle", "Show the panel title", Page.Result.LayoutItems.showPanelTitle.Value, "showPanelTitleChanged");
            WriteSelect(Page, "fieldLabelPosition", "Field labels", Page.LabelsPositions, Page.Result.LayoutItems.fieldLabelPosition.Value.ToString(), "fieldLabelPositionChanged");
            WriteEnd();
            return GenerationEnvironment.ToString();
        }
    }
}
