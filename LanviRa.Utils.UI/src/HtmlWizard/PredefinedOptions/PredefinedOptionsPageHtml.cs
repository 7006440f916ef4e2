using static LanviRa.Utils.UI.Controls.WebPage;

namespace LanviRa.Utils.UI.HtmlWizard.PredefinedOptions
{
    using System.Runtime.CompilerServices;
    using Artech.Udm.Framework;
    using Artech.Architecture.Common.Objects;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    public class PredefinedOptionsPageHtml : PredefinedOptionsPageHtmlBase
    {
        
public readonly PredefinedOptionsPage predefinedOptionsPage;
        
public Page Page{ [MethodImpl(MethodImplOptions.NoInlining)]  get {return predefinedOptionsPage;}  } 
        
[MethodImpl(MethodImplOptions.NoInlining)]  public PredefinedOptionsPageHtml(PredefinedOptionsPage page) { predefinedOptionsPage = page; } 
        
[MethodImpl(MethodImplOptions.NoInlining)]  public virtual string TransformText() { 
this.Write("<!DOCTYPE html>\r\n<html");
this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.HtmlHeadClass));
this.Write(">\r\n<head>\r\n\t");
this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.PageHeadHtml));
this.Write("\r\n    <style>\r\n        \r\n\t\t\r\n\t\t.option-selection {\r\n            display: flex;\r\n\t\t\tmargin:0px;\r\n\t\t\t\r\n        }\r\n        .options-container {\r\n\t\t\tdisplay: flex;\r\n\t\t\talign-items: center;\r\n\t\t\toverflow-x: auto;\r\n\t\t}\r\n        .predefined-option {\r\n            border: solid 2px #C4C4C4;\r\n\t\t\twidth: 127px;\r\n\t\t\theight: 91px;\r\n\t\t\tobject-fit: cover;\r\n\t\t}\r\n            img.predefined-option:hover {\r\n                outline-style: solid;\r\n\t\t\toutline-color: var(--color-primary-hover);\r\n\t\t\tborder-color: var(--color-primary-hover);\r\n            }\r\n        .option-container-selected img.predefined-option {\r\n\t\t\toutline-style: solid;\r\n\t\t\toutline-color: var(--color-primary-active);\r\n\t\t\toutline-width: var(--border-width-sm);\r\n\t\t\tborder-color: var(--color-primary-active);\r\n        }\r\n\t\t.option-container div.title-container\r\n\t\t{\r\n\t\t\tpadding-bottom:3px;\r\n\t\t}\r\n\r\n\t\tdiv.option-container\r\n\t\t{\r\n\t\t\tpadding-left:3px;\r\n\t\t\tpadding-right:3px;\r\n\t\t\tcursor:pointer;\r\n\t\t\tpadding-bottom:10px;\r\n\t\t\tdisplay: flex;\r\n\t\t\tjustify-content: center;\r\n\t\t\tflex-direction: column;\r\n\t\t\talign-items:center;\r\n\t\t}\r\n\t\t.option-selection .left-column {\r\n\t\t  height: 100%;\r\n\t\t  width: 160px;\r\n\t\t  z-index: 1;\r\n        }\r\n\t\t.option-selection .right-column {\r\n\t\t\twidth: calc(100% - 160px);\r\n\t\t\tpadding-left:5px;\r\n\t\t}\r\n\r\n\t\t.text-preview-container\r\n\t\t{\r\n\t\t\tdisplay:flex;\r\n\t\t}\r\n\t\t .options-left {\r\n\t\t\tborder-right: solid 1px;\r\n\t\t\toverflow-y: auto;\r\n\t\t\twidth: 140px;\r\n\t\t\tpadding-right:11px;\r\n\t\t\t\r\n\t}\r\n\t\t.preview {\r\n\t\t\twidth: 100%;\r\n\t\t\theight:calc(100% - 37px);\r\n        }\r\n\t\t.frame_preview{\r\n\t\t\twidth: 100%;\r\n\t\t\theight:100%;\r\n\t\t\tborder:solid 1px #ccc;\r\n        }\r\n\t\t\r\n\t\t.selection_preview\r\n\t\t{\r\n\t\t\twidth: calc(100% - 165px);\r\n\t\t}\r\n\t\t.longdescription_container\r\n\t\t{\r\n\t\t\theight:25px;\r\n\t\t\tdisplay:flex;\r\n\t\t\tjustify-content:center;\r\n\t\t\tmargin-top:5px;\r\n\t\t\tpadding-left:5px;\r\n\t\t}\r\n\r\n\r\n    </style>\r\n\t <script type=\"text/javascript\">\r\n\t function optionClick(id) {\r\n\t\t");
this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.JavascriptMethodsClass.JsNamespace));
this.Write(".clickPredefinedOption(id);\r\n\t\toptions = document.querySelectorAll(\"div.option-container\");\r\n\t\tfor (let i = 0; i< options.length; i++){\r\n\t\t\tif (i == id -1){\r\n\t\t\t\toptions[i].classList.add(\"option-container-selected\");\r\n\t\t\t}\r\n\t\t\telse{\r\n\t\t\t\r\n\t\t\t\toptions[i].classList.remove(\"option-container-selected\");\r\n\t\t\t}\r\n\t\t}\r\n\t\r\n\t }\r\n\t function AlignDescriptons(){\r\n\t\t\r\n\t\tallTitles = document.querySelectorAll(\".title-container gxg-title\");\r\n\t\tallTitles.forEach(function(userItem){\r\n\t\t\tstyle =  document.createElement( 'style' );\r\n\t\t\tstyle.innerHTML = 'h1.gxg-title-01 { text-align:center !important; }';\r\n\t\t\tuserItem.shadowRoot.appendChild(style);\r\n\t\t});\r\n\r\n\t}\r\n\t </script>\r\n</head>\r\n<body class=\"option-selection\" onLoad=\"AlignDescriptons()\" >\r\n<div class = \"options-left\">\r\n    \r\n");
	string accentarColor = predefinedOptionsPage.GetAccentColorValue();
	int index = 1;
foreach (var predefinedOption in predefinedOptionsPage.GetWizardPredefinedOptions()){
	string optionClass = "option-container";
if(predefinedOptionsPage.GetSelectedOption() == predefinedOption.Code){
	optionClass = optionClass + " option-container-selected";
}
this.Write("\t\r\n\t\t<div class=\"");
this.Write(this.ToStringHelper.ToStringWithCulture(optionClass));
this.Write("\" onClick=\"optionClick(");
this.Write(this.ToStringHelper.ToStringWithCulture(index));
this.Write(");\">\r\n\t\t\r\n\t\t\r\n\t\t\r\n\t\t<img src=\"");
this.Write(this.ToStringHelper.ToStringWithCulture(FileUtils.FileToUrl((string)predefinedOption.ImageToShow(accentarColor))));
this.Write("\" title=\"");
this.Write(this.ToStringHelper.ToStringWithCulture(predefinedOption.Description));
this.Write("\" class=\"predefined-option\"   />\r\n\t\t<div class=\"title-container\">\r\n\t\t<style> gxg-title{display:inline-block} </style>\r\n        <gxg-title type=\"02\"> ");
this.Write(this.ToStringHelper.ToStringWithCulture(predefinedOption.Description));
this.Write(" </gxg-title>\r\n\t\t</div>\r\n\t\t</div>\r\n\t\t\r\n\t\t\r\n");
	index++;
	}
this.Write("   </div>\r\n   <div class=\"selection_preview\">\r\n        <div>\r\n\r\n\t\t\r\n\t\t</div>\r\n\t\t<div class=\"preview\" >\r\n\t\t<iframe name=\"");
this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.PreviewFrameName));
this.Write("\" id=\"");
this.Write(this.ToStringHelper.ToStringWithCulture(this.Page.PreviewFrameName));
this.Write("\" class=\"frame_preview\" src=\"");
this.Write(this.ToStringHelper.ToStringWithCulture(LanviRa.Utils.UI.Controls.WebPage.StaticPages.Processing));
this.Write("\"></iframe>\r\n\t\t</div>\r\n\t\t<div class=\"longdescription_container\">\r\n\t\t<gxg-title id=\"");
this.Write(this.ToStringHelper.ToStringWithCulture((this.Page as PredefinedOptionsPage).PredefinedOptionLongDescriptionControl));
this.Write("\" type =\"title-05\" > </gxg-title>\r\n\t\t</div>\r\n\t\t\r\n    </div>\r\n\t\r\n\r\n</body>\r\n</html>");
return GenerationEnvironment.ToString(); } 
    }
}
