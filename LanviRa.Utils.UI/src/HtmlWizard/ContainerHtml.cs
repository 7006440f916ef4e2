using static LanviRa.Utils.UI.Controls.WebPage;

namespace LanviRa.Utils.UI.HtmlWizard
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ContainerHtml : ContainerHtmlBase, BaseHtmlContainer
    {
        private Container Page;
        public const string WizardOptionsCtlId = "WizardOptions";

        public ContainerHtml(Container parent)
        {
            Page = parent;
        }

        public string Html
        {
            get
            {
                this.GenerationEnvironment = null;
                return TransformText();
            }
        }

        public bool LoadPageOnlyOnce()
        {
            return false;
        }

        public bool GoToContainerNextStepBeforeGetHtml()
        {
            return false;
        }

		/// <summary>
		/// Create the template output
		/// </summary>
        public virtual string TransformText()
        {
            this.Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(Page.PageHeadHtml));
            this.Write("\r\n    <style>\r\n        body {\r\n\t\t\tdisplay:flex;\r\n\t\t\theight: calc(100vh - 8px);\r\n\t\t\tmargin: 4px;\r\n        }\r\n        .left-column {\r\n\t\t  height: 100%;\r\n\t\t  width: 160px;\r\n\t\t  z-index: 1;\r\n        }\r\n\t\t.right-column {\r\n\t\t\twidth: calc(100% - 160px);\r\n\t\t}\r\n\t\t.selected-wizard-step-title-container {\r\n\t\t\tdisplay: flex;\r\n\t\t\talign-items: center;\r\n\t\t\theight:34px;\r\n\t\t\tbox-shadow: var(--box-shadow-01);\r\n\t\t}\r\n\t\t.selected-wizard-step-title {\r\n\t\t  color: #000000;\r\n\t\t  font-family: \"Open Sans\";\r\n\t\t  font-size: 11px;\r\n\t\t  font-weight: bold;\r\n\t\t  letter-spacing: 0.3px;\r\n\t\t}\r\n        .content-container {\r\n\t\t\theight: calc(100vh - 84px);\r\n\t\t\tpadding: 0px;\r\n        }\r\n        .content-page {\r\n\t\t\tborder: none;\r\n\t\t\twidth: 100%;\r\n\t\t\theight: 100%;\r\n        }\r\n        .nav-buttons-container {\r\n\t\t\tdisplay: flex;\r\n\t\t\tjustify-content: flex-end;\r\n\t\t}\r\n    </style>\r\n    <script type=\"text/javascript\">\r\n\t\tfunction ");
            this.Write(this.ToStringHelper.ToStringWithCulture("setFieldValue"));
            this.Write("( field, value) {\r\n\t\t\tif (field == \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            this.Write("\") {\r\n\t\t\t\tdocument.getElementById( value).click();\r\n\t\t\t}\r\n\t\t}\r\n\t\tfunction optionClick( id, title) {\r\n\t\t\tdocument.getElementById( \"wizardStepTitle\").innerText = title;\r\n\t\t\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(Page.JavascriptMethodsClass.JsNamespace));
            this.Write(".wizardPageClicked( id);\r\n\r\n\t\t}\r\n    </script>\r\n</head>\r\n<body>\r\n\t<div class=\"left-column\">\r\n\t\t<gxg-menu id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            this.Write("\" menu-title=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(Page.MenuTitle));
            this.Write("\" full-Width=\"true\" style=\"height:100%;\">\r\n");
            foreach (IItem x in Page.Items)
            {
                if (x is Separator)
                {
                    this.Write("\t\t\t<gxg-title type=\"title-05\"><gxg-spacer-one space=\"s\"></gxg-spacer-one >");
                    this.Write(this.ToStringHelper.ToStringWithCulture(x.Description));
                    this.Write("</gxg-title>\r\n");
                }
                else
                {
                    this.Write("\t\t\t<gxg-menu-item id=\"");
                    this.Write(this.ToStringHelper.ToStringWithCulture(x.Identifier));
                    this.Write("\" onClick=\"optionClick(this.id, this.label);\" label=\"");
                    this.Write(this.ToStringHelper.ToStringWithCulture(x.Description));
                    this.Write("\" ></gxg-menu-item>\r\n");
                }
            }
            this.Write("\t\t</gxg-menu>\r\n\t</div>\r\n\t<div class=\"right-column\">\r\n\t    <gxg-box class=\"selected-wizard-step-title-container\" border=\"false\" borderbackground=\"surface\" max-width=\"100%\" padding=\"s\">\r\n\t\t\t<gxg-title type=\"title-01\" id=\"wizardStepTitle\">Wizard step title</gxg-title>\r\n\t    </gxg-box>\r\n\t    <gxg-box class=\"content-container\" background=\"surface\" max-width=\"100%\" padding=\"xs\" border=\"gray-03\">\r\n\t\t\t<iframe id=\"content\" name=\"content\" class=\"content-page\" src=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(StaticPages.Processing));
            this.Write("\"></iframe>\r\n\t    </gxg-box>\r\n\t    <gxg-box class=\"nav-buttons-container\" border=\"false\" background=\"surface\" max-width=\"100%\" padding=\"xs\">\r\n\t\t\t<gxg-button id=\"");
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
            this.Write(this.ToStringHelper.ToStringWithCulture("candel"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("candel"));
            this.Write("');\" >Cancel</gxg-button>\r\n\t    </gxg-box>\r\n\t</div>\r\n</body>\r\n</html>");
            return this.GenerationEnvironment.ToString();
        }
    }
}
