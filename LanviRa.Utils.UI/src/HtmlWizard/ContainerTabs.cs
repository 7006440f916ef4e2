/*
 * Builds a full HTML page for a wizard whose steps are shown as tabs, reading everything variable
 * from the parent Container passed to the constructor. Html clears the output buffer and calls
 * TransformText. TransformText writes the head (styles and two script functions) and a tab bar
 * with one button per item. It then writes one iframe panel per page that has a custom frame, and
 * a row of Back, Next, Finish and Cancel buttons. Whether tabs after the first page can be clicked
 * depends on the container's CurrentPageIsValid at the moment of rendering.
 */
using System;

namespace LanviRa.Utils.UI.HtmlWizard
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public class ContainerTabs : ContainerTabsBase, BaseHtmlContainer
    {
        /// <summary>
        /// Parent container that supplies the head HTML, menu title, item list, page validity and
        /// script namespace; it is set only in the constructor.
        /// </summary>
        Container Page;
        /// <summary>
        /// Element id of the tab bar. The script's setFieldValue compares against this same value,
        /// so the two stay in step.
        /// </summary>
        public const string WizardOptionsCtlId = "WizardOptions";

        public ContainerTabs(Container parent)
        {
            this.Page = parent;
        }
        public string Html
        {
            // Clears the buffer before rendering so text from an earlier render is not appended to
            // this one; each read produces a fresh page.
            get
            {
                this.GenerationEnvironment = null;
                return this.TransformText();
            }
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool LoadPageOnlyOnce()
        {
            return true;
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool GoToContainerNextStepBeforeGetHtml()
        {
            return true;
        }
        public virtual string TransformText()
        {
			bool firstEntry = true;

            this.Write("\r\n");
            this.Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.PageHeadHtml));
            // Fixed-pixel offsets size the panels from the viewport height. For example, on a
            // 900px-high window .content-page iframes are 900 - 170 = 730px tall and .tab-content
            // is 790px.
            this.Write("\r\n    <style>\r\n        body {\r\n\t\t\tmargin:0px;\r\n        }\r\n\r\n\r\n\t\t.title-container\r\n\t\t{\r\n\t\t\theight:40px;\r\n\t\t\tpadding-left:14px;\r\n\t\t}\r\n\r\n\t\t.main-container{\r\n\t\t\r\n\t\t\tdisplay:flex;\r\n\t\t\twidth:100%;\r\n\t\t\theight:100%;\r\n\t\t\tflex-direction:column;\r\n\t\t}\r\n\t\t.tab-content{\r\n\t\t\theight:calc(100vh - 110px);\r\n\t\t}\r\n\t\t.tabs-container gxg-tab-bar\r\n\t\t{\r\n\t\t\tmax-width:280px;\r\n\t\t}\r\n\t\t\r\n        .left-column {\r\n\t\t  height: 100%;\r\n\t\t  width: 160px;\r\n\t\t  z-index: 1;\r\n        }\r\n\t\t.right-column {\r\n\t\t\twidth: calc(100% - 160px);\r\n\t\t}\r\n\t\t.selected-wizard-step-title-container {\r\n\t\t\tdisplay: flex;\r\n\t\t\talign-items: center;\r\n\t\t\theight:34px;\r\n\t\t\tbox-shadow: var(--box-shadow-01);\r\n\t\t}\r\n\t\t.selected-wizard-step-title {\r\n\t\t  color: #000000;\r\n\t\t  font-family: \"Open Sans\";\r\n\t\t  font-size: 11px;\r\n\t\t  font-weight: bold;\r\n\t\t  letter-spacing: 0.3px;\r\n\t\t}\r\n        .content-container {\r\n\t\t\theight: calc(100vh - 84px);\r\n\t\t\tpadding: 0px;\r\n        }\r\n        .content-page {\r\n\t\t\tborder: none;\r\n\t\t\twidth: 100%;\r\n\t\t\theight: calc(100vh - 170px);\r\n\t\t}\r\n        .nav-buttons-container {\r\n\t\t\tdisplay: flex;\r\n\t\t\tjustify-content: flex-end;\r\n\t\t}\r\n\t\t.bottom-actions\r\n\t\t{\r\n\t\t\theight:81px;\r\n\t\t\tdisplay:flex;\r\n\t\t\talign-items:center;\r\n\t\t\tjustify-content:flex-end;\r\n\t\t\tmargin-right:14px;\r\n\t\t}\r\n\t\t.bottom-actions gxg-box\r\n\t\t{\r\n\t\t\tpadding-top:5px;\r\n\t\t}\r\n\t\t.padding-tab-bar\r\n\t\t{\r\n\t\t\tpadding-left:26px;\r\n\t\t}\r\n\r\n\r\n    </style>\r\n    <script type=\"text/javascript\">\r\n\t\tfunction ");
            this.Write(this.ToStringHelper.ToStringWithCulture("setFieldValue"));
            this.Write("( field, value) {\r\n\t\t\tif (field == \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            // setFieldValue acts only when the field is the tab bar id; it then clicks the inner
            // button of the element whose id is the value. The optional chaining makes an unknown
            // id or a missing shadow root do nothing instead of throwing.
            this.Write("\") {\r\n\t\t\t\t\r\n\t\t\t\t\tdocument.getElementById( value)?.shadowRoot?.querySelector(\"button\")?.click();\r\n\t\t\t\t\r\n\t\t\t}\r\n\t\t}\r\n\t\tfunction optionClick(id) {\r\n\t\t\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.JavascriptMethodsClass.JsNamespace));
            // A tab click passes the item's Identifier to wizardPageClicked under the container's
            // script namespace.
            this.Write(".wizardPageClicked( id);\r\n\r\n\t\t}\r\n    </script>\r\n</head>\r\n<body>\r\n\r\n<div class=\"main-container\">\r\n\t<div class = \"title-container\" >\r\n\t\t<gxg-title type=\"title-01\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.MenuTitle));
            this.Write("</gxg-title>\r\n\r\n\t</div>\r\n\r\n<div class=\"tabs-container\" >\r\n\t\t<gxg-tabs >\r\n\t\t<gxg-tab-bar id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(WizardOptionsCtlId));
            this.Write("\" class=\"padding-tab-bar\">\r\n");

			// firstEntry marks the first Page item only; separators do not clear it.
			firstEntry = true;
				foreach (IItem item in this.Page.Items)
				{
					// Separators become label-only tab buttons with no id and no click handler.
					if (item is Separator)
					{
            this.Write("\t\t\t<gxg-tab-button slot=\"tab-bar\" tab-label=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Description));
            this.Write("\"> </gxg-tab-button>\r\n\t\t\t\r\n");
					}
					else if (item is Page)
					{
						// Only the first Page gets "is-selected", written as a bare attribute;
						// every later page gets an empty string there.
						string selectedClass = "";
						if (firstEntry)
						{
							selectedClass = "is-selected";
						}
            this.Write("\t\t\t\t\r\n\t\t\t\t");
						// Non-short-circuit "|" calls CurrentPageIsValid on every page. If it
						// returns false, only the first page's tab is enabled and the rest are
						// written with "disabled"; if true, all page tabs are enabled.
						if (this.Page.CurrentPageIsValid() | firstEntry)
						{
            this.Write("\t\t\t\t<gxg-tab-button slot=\"tab-bar\" id=\"");
            // Identifier fills id, key and tab. The panel loop below uses the same value for its
            // tab and key, which is what pairs each button with its panel.
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\" key=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\" tab=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\"  tab-label=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Description));
            this.Write("\"   onClick=\"optionClick(this.id);\"  ");
            this.Write(this.ToStringHelper.ToStringWithCulture(selectedClass));
            this.Write(" ></gxg-tab-button>\r\n\t\t\t\t");
						}
						else
						{
            this.Write("\t\t\t\t<gxg-tab-button slot=\"tab-bar\" id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\" key=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\" tab=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\"  tab-label=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Description));
            this.Write("\"   disabled onClick=\"optionClick(this.id);\"  ");
            this.Write(this.ToStringHelper.ToStringWithCulture(selectedClass));
            this.Write(" ></gxg-tab-button>\r\n");
						}
							firstEntry = false;
					}
				}
            this.Write("\t\t</gxg-tab-bar>\r\n\t\t\r\n\t\t");

		firstEntry = true;
		foreach(IItem item in this.Page.Items)
		{
			if(item is Page)
			{
				// A page whose CustomFrame returns null gets a button but no panel. Otherwise the
				// returned value becomes both the iframe id and its name.
				string pageFrameId = ((Page) item).CustomFrame();
				if (pageFrameId != null)
				{
            this.Write("\t\t<gxg-tab tab=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\" key=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(item.Identifier));
            this.Write("\" >\r\n\t\t<iframe id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(pageFrameId));
            this.Write("\" name=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(pageFrameId));
            this.Write("\" class=\"content-page\" src=\"");
            // Each iframe starts on the Processing static page rather than the step's own content.
            this.Write(this.ToStringHelper.ToStringWithCulture(LanviRa.Utils.UI.Controls.WebPage.StaticPages.Processing));
            this.Write("\" isSelected=\"");
            // The bool is written as lowercase "true" or "false" through ToString().ToLower().
            this.Write(this.ToStringHelper.ToStringWithCulture(firstEntry.ToString().ToLower()));
            this.Write("\" ></iframe>\r\n\t    </gxg-tab tab>\r\n\t\t");
				}
			}
		}

            // Each navigation button passes its own id string to dsc.navigationButtonClick, so a
            // handler matches on "back", "next", "finish" or "candel" exactly as written here.
            this.Write("\r\n\t\t</gxg-tabs>\r\n\t\t\r\n\t\t\r\n\r\n\t\t\r\n\t\t</div> <!--- tabs-container --->\r\n\r\n\r\n\t<div class=\"bottom-actions\">\r\n\t    <gxg-box class=\"nav-buttons-container\" background=\"surface\" max-width=\"100%\" padding=\"xs\" border=\"false\">\r\n\t\t\t<gxg-button full-width=\"true\" id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("back"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("back"));
            this.Write("');\" >Back</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button full-width=\"true\" id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("next"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("next"));
            this.Write("');\" >Next</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button full-width=\"true\" id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("finish"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("finish"));
            this.Write("');\" >Finish</gxg-button>\r\n\t\t\t<gxg-spacer-one space=\"m\"></gxg-spacer-one>\r\n\t\t\t<gxg-button full-width=\"true\" id=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture("candel"));
            this.Write("\" onClick=\"dsc.navigationButtonClick('");
            this.Write(this.ToStringHelper.ToStringWithCulture("candel"));
            this.Write("');\" >Cancel</gxg-button>\r\n\t    </gxg-box>\r\n\t</div>\r\n\r\n\t</div> <!--- main container -->\r\n</body>\r\n</html>");
            // Returns the whole buffer, which holds only this render because Html reset it first.
            return this.GenerationEnvironment.ToString();
		}
    }
}
