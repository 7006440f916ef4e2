using System.Net;
using System.Text;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    // The page template of ChangeDefaultReportTemplateWebPage. One entry per layout procedure the
    // page lists; choosing one sends its key to confirmDialog, Cancel calls cancelDialog.
    public class ChangeReportLayoutHTML
    {
        readonly ChangeDefaultReportTemplateWebPage m_page;

        public ChangeReportLayoutHTML(ChangeDefaultReportTemplateWebPage page)
        {
            m_page = page;
        }

        public string TransformText()
        {
            string ns = m_page.JavascriptMethodsClass?.JsNamespace ?? "editor";
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n");
            if (m_page.Browser != null)
                sb.Append(m_page.PageHeadHtml);
            sb.Append("\r\n<style>\r\n .template { display: flex; align-items: center; cursor: pointer; padding: 4px; border-bottom: solid 1px #ccc; }\r\n .template img { width: 64px; height: 48px; object-fit: cover; margin-right: 8px; }\r\n .buttons { margin-top: 8px; text-align: right; }\r\n</style>\r\n</head>\r\n<body>\r\n");
            foreach (var template in m_page.GetTemplates())
            {
                // A layout without a preview image shows the generic layout picture.
                string image = template.Image ?? ChangeDefaultReportTemplateWebPage.UserReportLayoutImage;
                sb.Append("<div class=\"template\" onclick=\"").Append(ns).Append(".confirmDialog('").Append(Encode(template.Key)).Append("')\">");
                sb.Append("<img src=\"").Append(Encode(image)).Append("\" />");
                sb.Append("<div><div>").Append(Encode(template.Name)).Append("</div>");
                sb.Append("<div>").Append(Encode(template.Module)).Append(" - ").Append(Encode(template.LastUpdate)).Append("</div></div></div>\r\n");
            }
            sb.Append("<div class=\"buttons\"><button onclick=\"").Append(ns).Append(".cancelDialog()\">Cancel</button></div>\r\n</body>\r\n</html>");
            return sb.ToString();
        }

        static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
