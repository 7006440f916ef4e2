namespace LanviRa.Utils.UI.HtmlWizard {
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ContainerIcons : ContainerIconsBase, BaseHtmlContainer {
        private Container Page;
        public const string WizardOptionsCtlId = "WizardOptions";
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ContainerIcons(Container parent) {
            this.Page = parent;
        }
        public string Html {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                GenerationEnvironment = null;
                return TransformText();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadPageOnlyOnce() {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GoToContainerNextStepBeforeGetHtml() {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual string TransformText() {
            Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n\t");
            Write(ToStringHelper.ToStringWithCulture(this.Page.PageHeadHtml));
            Write("\r\n    <style>\r\n        body {\r\n\t\t\tdisplay:flex;\r\n\t\t\theight: calc(100vh - 8px);\r\n\t\t\tmargin: 4px;\r\n        }\r\n        .left-column {\r\n\t\t  height: 100%;\r\n\t\t  width: 60px;\n\t\t  background-color: #273941;\r\n\t\t  z-index: 1;\r\n        }\r\n\t\t.right-column {\r\n\t\t\twidth: calc(100% - 30px);\r\n\t\t}\r\n        .content-container {\r\n\t\t\theight: calc(100vh - 34px);\r\n\t\t\tpadding: 0px;\r\n        }\r\n        .content-page {\r\n\t\t\tborder: none;\r\n\t\t\twidth: 100%;\r\n\t\t\theight: 100%;\r\n        }\r\n        .nav-buttons-container {\r\n\t\t\tdisplay: flex;\r\n\t\t\tjustify-content: flex-end;\r\n\t\t}\r\n\t\t.floating-menu {\n\t\t\tpadding-top: 20px;\n\t\t\theight: calc(100vh - 24px);\n\t\t\tposition: absolute;\n\t\t\twidth: 60px;\n\t\t\tbackground: #273941;\n\t\t\ttransition: width linear 0.2s;\n\t\t\toverflow: hidden;\n\t\t}\n\n\t\t.floating-menu:hover {\r\n\t\t\twidth: 250px;\r\n\t\t}\n\n\t\t.floating-menu-description {\n\t\t\tdisplay: none;\n\t\t\tmargin-left: 10px;\n\t\t\tfont-family: Arial, sans-serif;\n\t\t\twhite-space: nowrap;\n\t\t\tuser-select: none;\n\t\t\tcursor: normal;\n\t\t}\n\n\t\t.left-column:hover .floating-menu-description {\n\t\t\tdisplay:block;\n\t\t}\n\n\t\t.floating-menu-level-1 {\n\t\t\tcolor: #F3F7FA;\n\t\t\ttransition: background-color linear 0.2s;\n\t\t}\n\n\t\t.floating-menu-level-1:hover, .floating-menu-level-1.level-active {\n\t\t\tcolor: #273941;\n\t\t\tbackground-color: #fff;\n\t\t}\n\n\t\t.floating-menu-icon {\n\t\t\twidth: 25px;\n\t\t\theight: 25px;\n\t\t\tpadding-left:17px;\n\t\t}\r\n\t\t.floating-menu-items { display: none; }\r\n\t\t.floating-menu-level-1:hover .floating-menu-items, .floating-menu-level-1.level-active .floating-menu-items { display: block; }\r\n\r\n\t\t.floating-menu-level-1-header {\r\n\t\t\tdisplay: flex;\r\n\t\t\talign-items: center;\r\n\t\t\tcursor:normal;\r\n\t\t\theight: 50px;\r\n\t\t}\r\n\r\n\t\t.floating-menu-level-1-header[onClick], .floating-menu-level-2[onClick] {\r\n\t\t\tcursor: pointer;\r\n\t\t}\r\n\r\n\t\t.floating-menu-icon.selected {display: none;}\n\t\t.floating-menu-level-1:hover .floating-menu-icon.selected, .level-active .floating-menu-icon.selected {display: block;}\n\t\t.floating-menu-level-1:hover .floating-menu-icon.unselected, .level-active .floating-menu-icon.unselected {display: none;}\r\n\r\n\t\t.floating-menu-level-2 span.floating-menu-description {\r\n\t\t\tpadding-left: 60px;\r\n\t\t\tpadding-top: 5px;\r\n\t\t\tpadding-bottom: 5px;\r\n\t\t\tfont-size: 13px;\r\n\t\t}\r\n    </style>\r\n    <script type=\"text/javascript\">\r\n\t\tfunction ");
            Write(ToStringHelper.ToStringWithCulture("setFieldValue"));
            Write("( field, value) {\r\n\t\t\tif (field == \"");
            Write(ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            Write("\") {\r\n\t\t\t\tdocument.getElementById( value).click();\r\n\t\t\t}\r\n\t\t}\r\n\t\t\r\n\t\tfunction optionClick(id, title) {\r\n\t\t\tdocument.getElementsByClassName(\"level-active\")[0].classList.remove('level-active');\r\n\r\n\t\t\tvar element = document.getElementById(id);\r\n\t\t\twhile(!element.classList.contains(\"floating-menu-level-1\") && element != null)\r\n\t\t\t\telement = element.parentElement;\r\n\r\n\t\t\tif(element != null)\r\n\t\t\t\telement.classList.add('level-active');\r\n\r\n\t\t\t");
            Write(ToStringHelper.ToStringWithCulture(this.Page.JavascriptMethodsClass.JsNamespace));
            Write(".wizardPageClicked(id);\r\n\t\t}\r\n\r\n\t\tfunction initializeSteps(){\r\n\t\t\tdocument.getElementsByClassName(\"floating-menu-level-1\")[0].classList.add('level-active');\r\n\t\t}\r\n    </script>\r\n</head>\r\n<body>\r\n\t<div class=\"left-column\">\r\n\t\t<div class=\"floating-menu\">\r\n");
            bool groupOpen = false;
            foreach (IItem item in this.Page.Items) {
                if (item is Separator) {
                    if (groupOpen) {
                        Write("\t\t\t\t</div>\r\n\t\t\t</div>\r\n");
                    }
                    Write("\t\t\t<div class=\"floating-menu-level-1\">\r\n\t\t\t\t<div class=\"floating-menu-level-1-header\">\r\n\t\t\t\t\t<img class=\"floating-menu-icon unselected\" src=\"");
                    Write(ToStringHelper.ToStringWithCulture(IconUrl(item.UnselectedIconName)));
                    Write("\" />\r\n\t\t\t\t\t<img class=\"floating-menu-icon selected\" src=\"");
                    Write(ToStringHelper.ToStringWithCulture(IconUrl(item.SelectedIconName)));
                    Write("\" />\r\n\t\t\t\t\t<span class=\"floating-menu-description\">");
                    Write(ToStringHelper.ToStringWithCulture(item.Description));
                    Write("</span>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"floating-menu-items\">\r\n");
                    groupOpen = true;
                } else if (groupOpen) {
                    Write("\t\t\t<div class=\"floating-menu-level-2\" id=\"");
                    Write(ToStringHelper.ToStringWithCulture(item.Identifier));
                    Write("\" onClick=\"optionClick(this.id, this.label);\">\r\n\t\t\t\t<span class=\"floating-menu-description\">");
                    Write(ToStringHelper.ToStringWithCulture(item.Description));
                    Write("</span>\r\n\t\t\t</div>\r\n");
                } else {
                    Write("\t\t\t<div class=\"floating-menu-level-1\">\r\n\t\t\t\t<div class=\"floating-menu-level-1-header\" id=\"");
                    Write(ToStringHelper.ToStringWithCulture(item.Identifier));
                    Write("\" onClick=\"optionClick(this.id, this.label);\">\r\n\t\t\t\t\t<img class=\"floating-menu-icon unselected\" src=\"");
                    Write(ToStringHelper.ToStringWithCulture(IconUrl(item.UnselectedIconName)));
                    Write("\" />\r\n\t\t\t\t\t<img class=\"floating-menu-icon selected\" src=\"");
                    Write(ToStringHelper.ToStringWithCulture(IconUrl(item.SelectedIconName)));
                    Write("\" />\r\n\t\t\t\t\t<span class=\"floating-menu-description\">");
                    Write(ToStringHelper.ToStringWithCulture(item.Description));
                    Write("</span>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n");
                }
            }
            if (groupOpen) {
                Write("\t\t\t\t</div>\r\n\t\t\t</div>\r\n");
            }
            Write("\t\t</div>\r\n\t</div>\r\n\t<div class=\"right-column\">\r\n\t    <gxg-box class=\"content-container\" background=\"surface\" max-width=\"100%\" padding=\"xs\" border=\"none\">\r\n\t\t\t<iframe id=\"content\" name=\"content\" class=\"content-page\" src=\"");
            Write(ToStringHelper.ToStringWithCulture(LanviRa.Utils.UI.Controls.WebPage.StaticPages.Processing));
            Write("\"></iframe>\r\n\t    </gxg-box>\r\n\t    <gxg-box class=\"nav-buttons-container\" border=\"false\" background=\"surface\" max-width=\"100%\" padding=\"xs\">\r\n\t\t\t<gxg-button id=\"");
            Write(ToStringHelper.ToStringWithCulture("back"));
            Write("\" onClick=\"dsc.navigationButtonClick('");
            Write(ToStringHelper.ToStringWithCulture("back"));
            Write("');\" >Back</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button id=\"");
            Write(ToStringHelper.ToStringWithCulture("next"));
            Write("\" onClick=\"dsc.navigationButtonClick('");
            Write(ToStringHelper.ToStringWithCulture("next"));
            Write("');\" >Next</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button id=\"");
            Write(ToStringHelper.ToStringWithCulture("finish"));
            Write("\" onClick=\"dsc.navigationButtonClick('");
            Write(ToStringHelper.ToStringWithCulture("finish"));
            Write("');\" >Finish</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button id=\"");
            Write(ToStringHelper.ToStringWithCulture("candel"));
            Write("\" onClick=\"dsc.navigationButtonClick('");
            Write(ToStringHelper.ToStringWithCulture("candel"));
            Write("');\" >Cancel</gxg-button>\r\n\t    </gxg-box>\r\n\t</div>\r\n</body>\r\n<script>\r\ninitializeSteps();\r\n</script>\r\n</html>");
            return GenerationEnvironment.ToString();
        }

        private static string IconUrl(string iconName) {
            return FileUtils.FileToUrl(System.IO.Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", iconName));
        }
    }
}
