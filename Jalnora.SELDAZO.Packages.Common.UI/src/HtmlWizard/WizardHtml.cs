/*
 * Builds the wizard's outer HTML page. It has a left menu with one item per page of the Container,
 * a step title box, an iframe named content, and back, next, finish and cancel buttons.
 * TransformText writes each fragment, some inserted from the container's values, into
 * GenerationEnvironment and returns the buffer as a string. Clicking a menu item runs optionClick,
 * which shows the item's label as the step title and passes its id to wizardPageClicked in the
 * container's JavaScript namespace. Each button passes its own id to dsc.navigationButtonClick.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class WizardHtml : WizardHtmlBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.PageHeadHtml));
            // The inline CSS lays the page out. The body is a flex row 8px shorter than the
            // viewport, to match its 4px margins. The left column is fixed at 160px and the right
            // column takes the remaining width. The content box is 84px shorter than the viewport,
            // which leaves room for the 34px title bar and the button bar.
            this.Write("\r\n    <style>\r\n        body {\n\t\t\tdisplay:flex;\n\t\t\theight: calc(100vh - 8px);\n\t\t\tmargin: 4px;\n        }\n        .left-column {\n\t\t  height: 100%;\n\t\t  width: 160px;\n\t\t  z-index: 1;\n        }\n\t\t.right-column {\n\t\t\twidth: calc(100% - 160px);\n\t\t}\n\t\t.selected-wizard-step-title-container {\n\t\t\tdisplay: flex;\n\t\t\talign-items: center;\n\t\t\theight:34px;\n\t\t\tbox-shadow: var(--box-shadow-01);\n\t\t}\n\t\t.selected-wizard-step-title {\n\t\t  color: #000000;\n\t\t  font-family: \"Open Sans\";\n\t\t  font-size: 11px;\n\t\t  font-weight: bold;\n\t\t  letter-spacing: 0.3px;\n\t\t}\n        .content-container {\n\t\t\theight: calc(100vh - 84px);\r\n\t\t\tpadding: 0px;\n        }\n        .content-page {\n\t\t\tborder: none;\n\t\t\twidth: 100%;\n\t\t\theight: 100%;\n        }\n        .nav-buttons-container {\n\t\t\tdisplay: flex;\n\t\t\tjustify-content: flex-end;\n\t\t}\n    </style>\r\n    <script type=\"text/javascript\">\n\t\tfunction ");
            this.Write(this.ToStringHelper.ToStringWithCulture("setFieldValue"));
            // The generated setFieldValue only reacts when field equals WizardOptionsCtlId. It
            // then clicks the element whose id is value, which is a page Identifier. Selecting a
            // page from host code therefore goes through the same optionClick path as a user
            // click.
            this.Write("( field, value) {\n\t\t\tif (field == \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            this.Write("\") {\n\t\t\t\tdocument.getElementById( value).click();\n\t\t\t}\n\t\t}\n\t\tfunction optionClick( id, title) {\n\t\t\tdocument.getElementById( \"wizardStepTitle\").innerText = title;\n\t\t\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.JsNamespace));
            this.Write(".wizardPageClicked( id);\n\t\t}\n    </script>\r\n</head>\r\n<body>\n\t<div class=\"left-column\">\r\n\t\t<gxg-menu id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            this.Write("\" menu-title=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.MenuTitle));
            this.Write("\" full-Width=\"true\" style=\"height:100%;\">\n");
            // One gxg-menu-item is written per entry in Pages. Its id is the page Identifier and
            // its label is the page Description, and optionClick receives these as this.id and
            // this.label.
            foreach (Page page in this.Page.Pages)
            {
                this.Write("\t\t\t<gxg-menu-item id=\"");
                this.Write(this.ToStringHelper.ToStringWithCulture(page.Identifier));
                this.Write("\" onClick=\"optionClick(this.id, this.label);\" label=\"");
                this.Write(this.ToStringHelper.ToStringWithCulture(page.Description));
                this.Write("\" ></gxg-menu-item>\n");
            }
            this.Write("\t\t</gxg-menu>\n\t</div>\r\n\t<div class=\"right-column\">\r\n\t    <gxg-box class=\"selected-wizard-step-title-container\" background=\"surface\" max-width=\"100%\" padding=\"s\">\r\n\t\t\t<gxg-title type=\"title-01\" id=\"wizardStepTitle\">Wizard step title</gxg-title>\r\n\t    </gxg-box>\r\n\t    <gxg-box class=\"content-container\" background=\"surface\" max-width=\"100%\" padding=\"xs\" border=\"gray-03\">\r\n\t\t\t<iframe id=\"content\" name=\"content\" class=\"content-page\" src=\"");
            // The content iframe starts on the processing static page until a page's HTML replaces
            // it.
            this.Write(this.ToStringHelper.ToStringWithCulture(PageBase.StaticPages.Processing));
            this.Write("\"></iframe>\r\n\t    </gxg-box>\r\n\t    <gxg-box class=\"nav-buttons-container\" background=\"surface\" max-width=\"100%\" padding=\"xs\">\r\n\t\t\t<gxg-button id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("back"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("back"));
            this.Write("');\" >Back</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("next"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("next"));
            this.Write("');\" >Next</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("finish"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("finish"));
            this.Write("');\" >Finish</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button id=\"");
            // Both the cancel button's id and the value it passes to navigationButtonClick are
            // "candel". Code handling this button must match that string.
            this.Write(this.ToStringHelper.ToStringWithCulture("candel"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("candel"));
            this.Write("');\" >Cancel</gxg-button>\r\n\t    </gxg-box>\r\n\t</div>\r\n</body>\r\n</html>");
            return this.GenerationEnvironment.ToString();
        }
        
/// <summary>
/// Holds the Container whose PageHeadHtml, JsNamespace, MenuTitle and Pages fill the template.
/// </summary>
private Container Page;

/// <summary>
/// The identifier of the wizard navigation options control
/// </summary>
public const string WizardOptionsCtlId = "WizardOptions";


        /// <summary>
        /// Initializes a new instance of the WizardHtml class.
        /// </summary>
        public WizardHtml(Container parent)
        {
			this.Page = parent;
        }

        /// <summary>
        /// Gets the html for the wizard form.
        /// </summary>
        public string Html
        {
            get
            {
                // Clearing the buffer before TransformText makes each read of Html build the page
                // from an empty buffer. Without it, the output would be appended to what an
                // earlier read already produced.
                this.GenerationEnvironment = null;
                return this.TransformText();
            }
        }
    }
}
