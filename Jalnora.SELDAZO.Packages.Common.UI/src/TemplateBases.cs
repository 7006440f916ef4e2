// The base class of the SpacingPageHtml text template, like every other template base of the project (020's
// ContainerHtmlBase, 004's MasterPagesPageHtmlBase): the shared text transformation; and IPage, which
// MasterPagesPageHtml implements: the wizard page a template renders.
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class SpacingPageHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
    }

    public interface IPage
    {
        Page Page { get; }
    }
}

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System.Collections.Generic;
    using LanviRa.Utils;

    // The base of the page templates (colors, themes, options, form, work with, and the
    // mobile wizard's themes, colors, menu and options), with the writing they share: the page's head (its scripts given),
    // its settings column, the preview frame the page sends its preview to, and the controls that call the page's script
    // methods (namespace.method(value)).
    public class DscPageHtmlBase : global::LanviRa.Utils.Wizard.HtmlTransormation
    {
        protected void WriteValue(object value)
        {
            Write(ToStringHelper.ToStringWithCulture(value ?? string.Empty));
        }

        protected void WriteStart(LanviRa.Utils.UI.HtmlWizard.Page page, string script)
        {
            Write("<!DOCTYPE html>\r\n<html");
            WriteValue(page.HtmlHeadClass);
            Write(">\r\n<head>\r\n");
            WriteValue(page.PageHeadHtml);
            Write("<script type=\"text/javascript\">\r\n" + script + "\r\n</script>\r\n<style>\r\n.column1 { width: 250px; overflow-y: auto; padding: 15px; }\r\n.column2 { width: calc(100% - 250px); }\r\niframe#preview { width: 100%; height: 100%; border: none; }\r\n</style>\r\n</head>\r\n<body>\r\n<div class=\"column1\">\r\n<h3>");
            WriteValue(page.Description);
            Write("</h3>\r\n");
        }

        protected void WriteEnd()
        {
            Write("</div>\r\n<div class=\"column2\">\r\n<iframe name=\"preview\" id=\"preview\" src=\"");
            WriteValue(LanviRa.Utils.UI.Controls.WebPage.StaticPages.Processing);
            Write("\"></iframe>\r\n</div>\r\n</body>\r\n</html>");
        }

        /// <summary>A script call of the page: namespace.method(arguments).</summary>
        protected static string Call(LanviRa.Utils.UI.HtmlWizard.Page page, string method, string arguments)
        {
            return page.JavascriptMethodsClass.JsNamespace + "." + method + "(" + arguments + ")";
        }

        protected void WriteCheck(LanviRa.Utils.UI.HtmlWizard.Page page, string id, string label, bool value, string method)
        {
            Write("<div><label><input type=\"checkbox\" id=\"" + id + "\"" + (value ? " checked" : string.Empty) + " onchange=\"" + Call(page, method, "this.checked") + "\"/>");
            WriteValue(label);
            Write("</label></div>\r\n");
        }

        protected void WriteText(LanviRa.Utils.UI.HtmlWizard.Page page, string id, string label, string value, string method)
        {
            Write("<div><label>");
            WriteValue(label);
            Write(" <input type=\"text\" id=\"" + id + "\" value=\"");
            WriteValue(System.Net.WebUtility.HtmlEncode(value ?? string.Empty));
            Write("\" onchange=\"" + Call(page, method, "this.value") + "\"/></label></div>\r\n");
        }

        protected void WriteSelect(LanviRa.Utils.UI.HtmlWizard.Page page, string id, string label, IEnumerable<string> values, string current, string method)
        {
            Write("<div><label>");
            WriteValue(label);
            Write(" <select id=\"" + id + "\" onchange=\"" + Call(page, method, "this.value") + "\">\r\n");
            foreach (string value in values)
            {
                Write("<option value=\"" + value + "\" " + JavascriptHelpers.SelectedItem(value, current) + ">");
                WriteValue(value);
                Write("</option>\r\n");
            }
            Write("</select></label></div>\r\n");
        }
    }
}
