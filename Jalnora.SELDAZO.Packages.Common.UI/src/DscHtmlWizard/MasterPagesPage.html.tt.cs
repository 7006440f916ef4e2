/*
 * Builds the HTML document for the master page wizard step: a left column with a menu of master
 * pages, a toggle and property inputs for each description element, the UI configuration toggles
 * and the image buttons, plus a right column with a preview frame. The C# side drives the page
 * through two script functions, setFieldValue and elements, and the page's click and change
 * handlers call back into the dscMasterPage methods. Menu numbers, element ids, control ids and
 * image names written here are the keys both sides use to find each other. Every Write appends to
 * GenerationEnvironment, and TransformText returns that whole accumulated text.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System;
    using LanviRa.KBUtilities.DesignSystemConfiguration;
    using LanviRa.Utils;
    using LanviRa.Utils.Preview;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "MasterPagesPage.html.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public partial class MasterPagesPageHtml : MasterPagesPageHtmlBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // HtmlHeadClass is written directly after "<html" with no separating space, so a
            // non-empty value has to bring its own leading space to form valid attributes.
            this.Write("<!DOCTYPE html>\r\n<html");
            
            #line 5 "MasterPagesPage.html.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.HtmlHeadClass));
            
            #line default
            #line hidden
            this.Write(">\r\n<head>\r\n\t");
            
            #line 7 "MasterPagesPage.html.tt"
            // PageHeadHtml is inserted as is, ahead of this page's own style and script blocks, so
            // the rules written below come later in the head and win on equal specificity.
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.PageHeadHtml));
            
            #line default
            #line hidden
            // The 250px width of column1 and calc(100% - 250px) for column2 must change together.
            this.Write("\r\n    <style>\r\n        .column1 {\r\n            width: 250px;\r\n\t\t\tborder-right: 1p" +
                    "x solid lightgray;\n\t\t\toverflow-y: auto;\n\t\t\tpadding: 15px;\n\t\t\tbox-shadow: 6px 0px 25px" +
                    " 7px rgb(0 0 0 / 30%);\r\n\t\t\tz-index: 1;\n        }\r\n        .column2 {\r\n\t\t\twidth: calc(100%" +
                    " - 250px);\r\n\t\t\tpadding: 30px 60px;\r\n\t\t\tbackground: #606060;\r\n        }\r\n\t\t.i" +
                    "temsGroup {\n\t\t\tmargin-left: 0.5vw;\n\t\t\tmargin-right: 0.5vw;\n\t\t}\n\t\t.column1 span " +
                    "\r\n\t\t{\r\n\t\t    display: block;\r\n\t\t}\r\n\t\t.option-prop {\r\n\t\t\tmargin-left: 5px;\r\n" +
                    "\t\t}\r\n        iframe#preview {\r\n            width: 100%;\r\n\t\t\theight:100%;\r\n      " +
                    "      border: none;\r\n        }\r\n\r\n\t\t.step-title {display: block;font-family: Aria" +
                    "l;font-size: 20px;margin-top: 15px;margin-bottom: 15px;color: #273941;}\r\n    </style>" +
                    "\r\n    <script type=\"text/javascript\">\r\n\t\tfunction ");
            
            #line 63 "MasterPagesPage.html.tt"
            // This function name is written from a literal, while the elements function below
            // takes its name from OptionsChangedEventName.
            this.Write(this.ToStringHelper.ToStringWithCulture("setFieldValue"));
            
            #line default
            #line hidden
            this.Write("( field, value) {\n\t\t\tif (field == \"");
            
            #line 64 "MasterPagesPage.html.tt"
            // A field name that matches neither this id nor one of the three toggle ids falls
            // through both branches and is ignored by the script.
            this.Write(this.ToStringHelper.ToStringWithCulture(SelectedMasterPageCtlId));
            
            #line default
            #line hidden
            // For the master page field, the value is a menu item id and clicking it runs
            // updateMenuActiveItem. For the selection toggles, the value is assigned to the
            // toggle's "on".
            this.Write("\") {\n\t\t\t\tdocument.getElementById( value).click();\n\t\t\t}else if (field == \"BaseCol" +
                    "orSelection\" || field == \"DarkModeSelection\" || field == \"LanguageSelection\") {\n\t" +
                    "\t\t\tvar control = document.getElementById(field);\n\t\t\t\tcontrol.on = value;\n\t\t\t}\n\t\t" +
                    "}\n\n\t\tfunction ");
            
            #line 72 "MasterPagesPage.html.tt"
            // The same constant is passed to RaiseEvent in SelectMasterPage, so the C# call and
            // this function name change together.
            this.Write(this.ToStringHelper.ToStringWithCulture(OptionsChangedEventName));
            
            #line default
            #line hidden
            // The UI configuration section is hidden first and shown again only when
            // UIConfiguration is present and not disabled. Each property control is disabled when
            // its element is disabled or off. A Boolean property is checked only for the exact
            // text "True". When UIConfiguration is off, its selection toggles are disabled too.
            // updateMenuActiveItem leaves only the clicked item active, then reports its 1-based
            // number to masterPageClicked.
            this.Write("(elementsString){\r\n\t\t\tvar div = document.getElementById(\"UIConfigurationSection\");\r" +
                    "\n\t\t\tdiv.style.display = \'none\';\r\n\r\n\t\t\tvar elements=JSON.parse(elementsString);\r\n" +
                    "\t\t\tfor (element of elements) {\r\n\t\t\t\tvar item = document.getElementById(element.i" +
                    "d);\r\n\t\t\t\titem.on = element.checked;\r\n\t\t\t\titem.disabled = !element.enabled;\r\n\r\n" +
                    "\t\t\t\tfor (ctl of element.controls) {\r\n\t\t\t\t\tfor (prop of ctl.properties) {\r\n\t\t\t\t" +
                    "\t\tvar propItem = document.getElementById(prop.controlId);\r\n\t\t\t\t\t\tif (prop.dataType" +
                    " == \'Boolean\') {\r\n\t\t\t\t\t\t\tpropItem.checked = prop.value == \"True\";\r\n\t\t\t\t\t\t} else if" +
                    " (prop.dataType == \'String\') {\r\n\t\t\t\t\t\t\tpropItem.value = prop.value;\r\n\t\t\t\t\t\t}\r" +
                    "\n\t\t\t\t\t\tpropItem.disabled = item.disabled || !item.on;\r\n\t\t\t\t\t}\r\n\t\t\t\t}\r\n\r\n\t" +
                    "\t\t\tif(element.id === \"UIConfiguration\" && !item.disabled){\r\n\t\t\t\t\t// UI configurati" +
                    "on is available, show specific section\r\n\t\t\t\t\tdiv.style.display = \"block\";\r\n\r\n\t\t\t\t" +
                    "\tif(!item.on){\r\n\t\t\t\t\t\tdocument.getElementById(\"BaseColorSelection\").disabled=\"disabl" +
                    "ed\";\r\n\t\t\t\t\t\tvar darkMode = document.getElementById(\"DarkModeSelection\");\r\n\t\t\t\t\t\tif (darkMode) darkMode.disabled=\"disabled\";\r\n\t\t\t" +
                    "\t\t\tdocument.getElementById(\"LanguageSelection\").disabled=\"disabled\";\r\n\t\t\t\t\t}\r\n\t\t\t" +
                    "\t}\r\n\t\t\t}\r\n\t\t}\r\n\t\t/* This function is a patch to Gemini as of version 18 U8. */" +
                    "\r\n\t\t/* According to Alex Sample, the next version will not require this patch */\r\n" +
                    "\t\t/* And we can return to the original onClick attribute in gxg-menu-items. */\r\n\t\tfun" +
                    "ction updateMenuActiveItem(selectedItem, no) {\r\n\t\t\tconst menu = selectedItem.parent" +
                    "Element;\r\n\t\t\tmenuItems = Array.from(menu.querySelectorAll(\"gxg-menu-item\"));\r\n\t\t\tm" +
                    "enuItems.forEach( menuItem => {\r\n\t\t\t  if (menuItem === selectedItem) {\r\n\t\t\t\tmenuIte" +
                    "m.setAttribute(\"active\", true);\r\n\t\t\t  } else {\r\n\t\t\t\tmenuItem.removeAttribute(\"acti" +
                    "ve\");\r\n\t\t\t  }\r\n\t\t\t});\r\n\t\t\tdscMasterPage.masterPageClicked(no);\r\n      }\r\n    <" +
                    "/script>\r\n</head>\r\n<body>\r\n    <div class=\"column1\">\r\n\t\t<span class=\"step-title\"" +
                    ">Master Page</span>\r\n\r\n\t\t<gxg-menu id=\"");
            
            #line 119 "MasterPagesPage.html.tt"
            // The menu id is the same text setFieldValue compares its field against, so the menu
            // and the field name stay tied to one constant.
            this.Write(this.ToStringHelper.ToStringWithCulture(SelectedMasterPageCtlId));
            
            #line default
            #line hidden
            this.Write("\" menu-title=\"Menu variant\" full-Width=\"true\">\n");
            
            #line 120 "MasterPagesPage.html.tt"

	// Starts at 1 so the numbers match MasterPageClicked's 1..Count check and GetMasterPageAt(no -
	// 1).
	int i=1;
	// Items follow ActualMasterPages in list order. With three master pages the items get 1, 2 and
	// 3, and clicking the second reports 2, which SelectMasterPage turns into GetMasterPageAt(1).
	foreach(ObjectHeader page in MasterPages)
	{

            #line default
            #line hidden
            this.Write("\t\t\t<gxg-menu-item id=\"");
            
            #line 124 "MasterPagesPage.html.tt"
            // The master page name becomes the item id that setFieldValue clicks, so names must be
            // unique within the document.
            this.Write(this.ToStringHelper.ToStringWithCulture(page.Name));
            
            #line default
            #line hidden
            this.Write("\" onclick=\"updateMenuActiveItem(this, ");
            
            #line 124 "MasterPagesPage.html.tt"
            // The number is written as a bare literal into the handler, so the script passes an
            // integer to updateMenuActiveItem and on to masterPageClicked.
            this.Write(this.ToStringHelper.ToStringWithCulture(i));
            
            #line default
            #line hidden
            this.Write(");\" label=\"");
            
            #line 124 "MasterPagesPage.html.tt"
            // The description is only the visible label; lookups use the name written as the id.
            this.Write(this.ToStringHelper.ToStringWithCulture(page.Description));
            
            #line default
            #line hidden
            this.Write("\" ></gxg-menu-item>\n");
            
            #line 125 "MasterPagesPage.html.tt"
	// The counter advances after the item is written, so the last item carries the list's Count,
	// the upper bound MasterPageClicked accepts.
	i++;
	}

            #line default
            #line hidden
            // The spacer at the top of itemsGroup is written whether or not any element is listed;
            // the first flag below only governs spacers inside the option blocks.
            this.Write("\t\t</gxg-menu>\n\t\t<div class=\"itemsGroup\">\r\n\t\t\t<gxg-spacer-one space=\"s\"></gxg-spacer-one>" +
                    "\n");
            
            #line 128 "MasterPagesPage.html.tt"

	// Puts a spacer between option blocks but not before the first one.
	bool first = true;
	// Toggles are written in the description's element order, the same order MasterPageItems walks
	// when it builds the JSON.
	foreach (Element element in Page.Result.MasterPageDescription.Elements)
	{
		// Elements without controls get no toggle or property controls.
		if (element.Controls.Count < 1)
		{
			continue;
		}

            #line default
            #line hidden
            // This div holds only the spacer and the toggle; the property inputs for the element
            // are written after it closes.
            this.Write("\t\t\t<div class=\"mp-option\">\r\n");
            
            #line 135 "MasterPagesPage.html.tt"

		// For three elements with controls, the second and third blocks get a spacer and the first
		// does not.
		if (!first)
		{

            #line default
            #line hidden
            this.Write("\t\t\t\t<gxg-spacer-one space=\"s\"></gxg-spacer-one>\n");
            
            #line 138 "MasterPagesPage.html.tt"
} first=false;

            #line default
            #line hidden
            this.Write("\t\t\t\t<gxg-toggle id=\"");
            
            #line 139 "MasterPagesPage.html.tt"
            // The element id becomes the toggle id that the elements function looks up to set on
            // and disabled, and optionChecked passes it back to OptionChecked.
            this.Write(this.ToStringHelper.ToStringWithCulture(element.Id));
            
            #line default
            #line hidden
            this.Write("\" label=\"");
            
            #line 139 "MasterPagesPage.html.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(element.Text));
            
            #line default
            #line hidden
            // The negated "on" is passed as the new state of the option.
            this.Write("\" onclick=\"dscMasterPage.optionChecked(this.id, !this.on);\"></gxg-toggle>\r\n\t\t\t</div" +
                    ">\r\n");
            
            #line 141 "MasterPagesPage.html.tt"
			
			// Every property of every control gets its own input, so one element can produce
			// several inputs under its toggle.
			foreach (Control control in element.Controls){
				foreach (Control.ConfigProperty prop in control.Properties){
					// Only Boolean and String properties produce an input; any other property type
					// writes nothing here.
					if (prop.Type == Control.PropertyType.Boolean){

            #line default
            #line hidden
            // The id is the property's ControlId, which the elements function looks up to set the
            // value and enabled state.
            this.Write("\t\t\t<gxg-spacer-one space=\"xs\"></gxg-spacer-one>\n\t\t\t<gxg-form-checkbox class=\"option-prop\" id=\"");
            // ControlId is also the id OptionChecked passes to SetEnable for each stored property,
            // so switching the element toggle enables or disables this checkbox.
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.ControlId));
            this.Write("\" label=\"");
            // The checkbox label shows the property name as is.
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.PropertyName));
            // Element id, control name and property name locate the stored value in
            // SetElementValue.
            this.Write("\" onclick=\"dscMasterPage.propertyChecked(\'");
            this.Write(this.ToStringHelper.ToStringWithCulture(element.Id));
            this.Write("\', \'");
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.ControlName));
            this.Write("\', \'");
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.PropertyName));
            // The negated checked state is sent as the new value, and PropertyChecked turns it
            // into "True" or "False" before storing it.
            this.Write("\', !this.checked);\"></gxg-form-checkbox>\r\n");
					}
					else if (prop.Type == Control.PropertyType.String)
					{
            // Fires on change. SetElementValue returns without a rebuild when the text is
            // unchanged.
            this.Write("\t\t\t<gxg-spacer-one space=\"xs\"></gxg-spacer-one>\n\t\t\t<gxg-form-text class=\"option-prop\" max-width=\"95%\" id=\"");
            // The text input shares the ControlId scheme, so the elements function fills its value
            // and SetEnable switches it with its element.
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.ControlId));
            this.Write("\" label=\"\" onchange=\"dscMasterPage.propertyChanged(\'");
            this.Write(this.ToStringHelper.ToStringWithCulture(element.Id));
            this.Write("\', \'");
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.ControlName));
            this.Write("\', \'");
            this.Write(this.ToStringHelper.ToStringWithCulture(prop.PropertyName));
            // The current text is sent on every change event and stored as is by PropertyChanged.
            this.Write("\', this.value);\"></gxg-form-text>\r\n");
					}
				}
			}
	}

            #line default
            #line hidden
            // These ids must match the names used by SetFieldValue and SetEnable on the C# side
            // and by the elements function.
            this.Write("\t    </div>\r\n\r\n\t\t<div id=\"UIConfigurationSection\" class=\"itemsGroup\">\r\n\t\t\t<gxg" +
                    "-spacer-one space=\"xs\"></gxg-spacer-one>\n\t\t\t<gxg-toggle id=\"BaseColorSelection\" la" +
                    "bel=\"Color selection\" onclick=\"dscMasterPage.setColorPaletteCustomization(!this.on);\"" +
                    "></gxg-toggle>\n\t\t\t\n\t\t\t<gxg-spacer-one space=\"xs\"></gxg-spacer-one>\n\t\t\t<gxg-toggle " +
                    "id=\"LanguageSelection\" label=\"Language selection\" onclick=\"dscMasterPage.setLanguage" +
                    "Selection(!this.on);\"></gxg-toggle>\n\t\t</div>\n\n\t\t<gxg-separator margin=\"s\"></gxg-s" +
                    "eparator>\n\t\t<div class=\"itemsGroup\">\r\n\t\t\t<gxg-title type=\"title-01\">Images</gxg-t" +
                    "itle>\r\n");
            
            #line 159 "MasterPagesPage.html.tt"
 // Each button passes the image name, which the select methods look up. An unknown name is
 // ignored.
 foreach(StaticImage img in Page.Result.Images) {
            #line default
            #line hidden
            // Each image row has a half-width label column and two content-width columns, one per
            // button.
            this.Write("\t\t\t<gxg-columns align-y=\"center\" space=\"xs\" padding=\"none\">\r\n\t\t\t\t<gxg-colum" +
                    "n width=\"1/2\">\r\n\t\t\t\t\t<gxg-text>");
            
            #line 161 "MasterPagesPage.html.tt"
            // The description is the visible label, while the name written into the buttons is the
            // lookup key.
            this.Write(this.ToStringHelper.ToStringWithCulture(img.Description));
            
            #line default
            #line hidden
            this.Write("</gxg-text>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t\t<gxg-column width=\"content\">\r\n\t\t\t\t\t" +
                    "<gxg-button type=\"primary-text-only\" onclick=\"dscMasterPage.selectImageFromFile( \'");
            
            #line 164 "MasterPagesPage.html.tt"
            // The File button reaches SelectImageFromFile, which opens a file dialog and rebuilds
            // the preview after a confirmed choice.
            this.Write(this.ToStringHelper.ToStringWithCulture(img.Name));
            
            #line default
            #line hidden
            this.Write("\');\">File</gxg-button>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t\t<gxg-column width=\"content" +
                    "\">\r\n\t\t\t\t\t<gxg-button type=\"primary-text-only\" onclick=\"dscMasterPage.selectImageF" +
                    "romKB( \'");
            
            #line 167 "MasterPagesPage.html.tt"
            // The KB button reaches SelectImageFromKB, which keeps the chosen image only when the
            // selection is confirmed and has an entity key.
            this.Write(this.ToStringHelper.ToStringWithCulture(img.Name));
            
            #line default
            #line hidden
            this.Write("\');\">KB</gxg-button>\r\n\t\t\t\t</gxg-column>\r\n\t\t\t</gxg-columns>\r\n");
            
            #line 169 "MasterPagesPage.html.tt"
} 
            #line default
            #line hidden
            // The iframe#preview rule above sizes this frame to fill column2, whose width is what
            // remains beside column1.
            this.Write("\t    </div>\r\n    </div>\r\n    <div class=\"column2\">\r\n        <iframe name=\"preview" +
                    "\" id=\"preview\" class=\"mp-preview\" src=\"");
            
            #line 172 "MasterPagesPage.html.tt"
            // The frame shows the processing page until UpdatePreview replaces its content.
            this.Write(this.ToStringHelper.ToStringWithCulture(global::LanviRa.Utils.UI.Controls.WebPage.StaticPages.Processing));
            
            #line default
            #line hidden
            // This closes the document; nothing follows the html end tag.
            this.Write("\"></iframe>\r\n    </div>\r\n</body>\r\n</html>");
            // The whole buffer is returned, which includes any text left from an earlier call
            // unless GenerationEnvironment was cleared first.
            return this.GenerationEnvironment.ToString();
        }
    }
    
    #line default
    #line hidden
    #region Base class
    /// <summary>
    /// Base class for this transformation
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public class MasterPagesPageHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }
    #endregion
}
