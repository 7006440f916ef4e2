/*
 * Builds the shared head markup for a WebPage from a text template. The markup holds the charset,
 * the gemini module script with a nomodule fallback, its stylesheet, the browser's base scripts, a
 * script that binds the page's C# methods object, and base body and scrollbar styles. WebPage
 * creates one instance for each page and reads Html, which rebuilds the text on every read.
 */
using System.Linq;

namespace LanviRa.Utils.UI.Controls
{
	/// <summary>
	/// Class to produce the template output
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	public class WebPageHeadHtml : WebPageHeadHtmlBase
	{
		private WebPage Page;
		internal WebPageHeadHtml(WebPage page)
		{
			Page = page;
		}

		public string Html
		{
			get
			{
				// Clears the output left by an earlier read, because TransformText only appends to
				// the buffer.
				GenerationEnvironment = null;
				this.TransformText();
				return this.GenerationEnvironment.ToString();
			}
		}

		/// <summary>
		/// Create the template output
		/// </summary>
		public virtual string TransformText()
		{
			this.GenerationEnvironment.Append("\r\n<meta charset=\"UTF-8\">\r\n<script type=\"module\" src='");
			this.Write(this.ToStringHelper.ToStringWithCulture(WebPage.GeminiModuleUrl));
			this.GenerationEnvironment.Append("'></script>\r\n<script nomodule=\"\" src='");
			this.Write(this.ToStringHelper.ToStringWithCulture(WebPage.GeminiJsUrl));
			this.GenerationEnvironment.Append("'></script>\r\n<link  href='");
			this.Write(this.ToStringHelper.ToStringWithCulture(WebPage.GeminiCssUrl));
			this.GenerationEnvironment.Append("' rel=\"stylesheet\" />\r\n");
			this.Write(this.ToStringHelper.ToStringWithCulture(Page.Browser.GetBaseScripts()));
			// The async function awaits CefSharp.BindObjectAsync with the JsNamespace that the
			// Browser setter bound on the C# side, so page script can call that object.
			this.GenerationEnvironment.Append("\r\n<script type=\"text/javascript\">\r\n    (\r\n\t\tasync function() {\r\n\t\t\tawait CefSharp.BindObjectAsync(\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(Page.JavascriptMethodsClass.JsNamespace));
			// The body fills the viewport as a flex container, and the scrollbars are 5px wide,
			// coloured by the --gray-* CSS variables.
			this.GenerationEnvironment.Append("\");\r\n\t\t}\r\n\t) ();\r\n</script>\r\n<style>\r\n    body {\r\n        margin: 0px;\r\n        height: 100vh;\r\n\t\tdisplay:flex;\r\n    }\r\n\r\n\t::-webkit-scrollbar {\r\n\t  width: 5px;\r\n\t  height: 5px;\r\n\t}\r\n\r\n\t::-webkit-scrollbar-track {\r\n\t  box-shadow: inset 0 0 5px var(--gray-02); \r\n\t  border-radius: 5px;\r\n\t}\r\n \r\n\t::-webkit-scrollbar-thumb {\r\n\t  background: var(--gray-05); \r\n\t  border-radius: 5px;\r\n\t}\r\n\r\n\t::-webkit-scrollbar-thumb:hover {\r\n\t  background: var(--gray-03); \r\n\t}\r\n</style>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
