using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using static LanviRa.Utils.UI.Controls.WebPage;

namespace LanviRa.Utils.UI.HtmlWizard.InteractionSelection
{
    /// <summary>
    /// The interaction step's page: one card per interaction to show, numbered from 1 in the order
    /// given (the number is the interaction type sent to the page's script methods, so the
    /// interactions come in InteractionType order), each with the base object chosen for it and a
    /// button to choose one from the knowledge base.
    /// </summary>
    public class InteractionSelectionPageHtml : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
        private readonly InteractionSelectionPage Page;

        public InteractionSelectionPageHtml(InteractionSelectionPage page)
        {
            Page = page;
        }

        public virtual string TransformText()
        {
            string jsNamespace = Page.JavascriptMethodsClass.JsNamespace;
            Write("<!DOCTYPE html>\r\n<html");
            Write(ToStringHelper.ToStringWithCulture(Page.HtmlHeadClass));
            Write(">\r\n<head>\r\n\t");
            Write(ToStringHelper.ToStringWithCulture(Page.PageHeadHtml));
            Write("\r\n    <style>\r\n\t\t.interactions {\r\n\t\t\tdisplay: flex;\r\n\t\t\tflex-wrap: wrap;\r\n\t\t\tmargin: 0px;\r\n\t\t}\r\n" +
                "\t\t.interaction {\r\n\t\t\tdisplay: flex;\r\n\t\t\tflex-direction: column;\r\n\t\t\talign-items: center;\r\n\t\t\tpadding: 10px;\r\n\t\t\tcursor: pointer;\r\n\t\t}\r\n" +
                "\t\t.interaction img {\r\n\t\t\tborder: solid 2px #C4C4C4;\r\n\t\t\twidth: 127px;\r\n\t\t\theight: 91px;\r\n\t\t\tobject-fit: cover;\r\n\t\t}\r\n" +
                "\t\t.interaction-selected img {\r\n\t\t\toutline-style: solid;\r\n\t\t\toutline-color: var(--color-primary-active);\r\n\t\t\tborder-color: var(--color-primary-active);\r\n\t\t}\r\n    </style>\r\n" +
                "\t<script type=\"text/javascript\">\r\n\t\tfunction interactionClick(number) {\r\n\t\t\tvar cards = document.querySelectorAll(\"div.interaction\");\r\n" +
                "\t\t\tfor (let i = 0; i < cards.length; i++) {\r\n\t\t\t\tif (i == number - 1)\r\n\t\t\t\t\tcards[i].classList.add(\"interaction-selected\");\r\n\t\t\t\telse\r\n\t\t\t\t\tcards[i].classList.remove(\"interaction-selected\");\r\n\t\t\t}\r\n\t\t\t");
            Write(ToStringHelper.ToStringWithCulture(jsNamespace));
            Write(".selectInteraction(number);\r\n\t\t}\r\n\t</script>\r\n</head>\r\n<body>\r\n<div class=\"interactions\">\r\n");
            int number = 1;
            foreach (WizardPredefinedOption interaction in Page.InteractionsToShow())
            {
                Write("\t<div class=\"interaction\" onClick=\"interactionClick(");
                Write(ToStringHelper.ToStringWithCulture(number));
                Write(");\">\r\n\t\t<img src=\"");
                Write(ToStringHelper.ToStringWithCulture(FileUtils.FileToUrl(interaction.ImageToShow(null))));
                Write("\" title=\"");
                Write(ToStringHelper.ToStringWithCulture(interaction.LongDescription));
                Write("\" />\r\n\t\t<gxg-title type=\"title-05\">");
                Write(ToStringHelper.ToStringWithCulture(interaction.Description));
                Write("</gxg-title>\r\n\t\t<gxg-label id=\"SelectedObjectName");
                Write(ToStringHelper.ToStringWithCulture(number));
                Write("\"></gxg-label>\r\n\t\t<gxg-button id=\"SelectBaseObjectButton");
                Write(ToStringHelper.ToStringWithCulture(number));
                Write("\" onClick=\"interactionClick(");
                Write(ToStringHelper.ToStringWithCulture(number));
                Write("); ");
                Write(ToStringHelper.ToStringWithCulture(jsNamespace));
                Write(".selectBaseObjectFromKB(");
                Write(ToStringHelper.ToStringWithCulture(number));
                Write(");\">Select Base Object</gxg-button>\r\n\t</div>\r\n");
                number++;
            }
            Write("</div>\r\n</body>\r\n</html>");
            return GenerationEnvironment.ToString();
        }
    }
}
