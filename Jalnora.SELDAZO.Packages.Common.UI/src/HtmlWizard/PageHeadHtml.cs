using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard
{
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	public class PageHeadHtml : PageHeadHtmlBase
	{
		internal PageHeadHtml(PageBase page)
		{
			this.Page = page;
		}
		private PageBase Page;
		public string Html
		{
			get
			{
				this.GenerationEnvironment = null;
				return this.TransformText();
			}
		}
		public virtual string TransformText()
		{
			this.Write("\r\n<meta charset=\"UTF-8\">\r\n<script type=\"module\" src='");
			this.Write((base.ToStringHelper.ToStringWithCulture(PageBase.GeminiModuleUrl)));
			this.Write("'></script>\r\n<script nomodule=\"\" src='");
			this.Write((base.ToStringHelper.ToStringWithCulture(PageBase.GeminiJsUrl)));
			this.Write("'></script>\r\n<link  href='");
			this.Write((base.ToStringHelper.ToStringWithCulture(PageBase.GeminiCssUrl)));
			this.Write("' rel=\"stylesheet\" />\r\n");
			this.Write((base.ToStringHelper.ToStringWithCulture(this.Page.Browser.GetBaseScripts())));
			this.Write("\r\n<script type=\"text/javascript\">\r\n    (\r\n\t\tasync function() {\r\n\t\t\tawait CefSharp.BindObjectAsync(\"");
			this.Write((base.ToStringHelper.ToStringWithCulture(this.Page.JsNamespace)));
			this.Write("\");\r\n\t\t}\r\n\t) ();\r\n</script>\r\n<style>\r\n    body {\r\n        margin: 0px;\r\n        height: 100vh;\r\n\t\tdisplay:flex;\r\n    }\r\n\r\n\t::-webkit-scrollbar {\r\n\t  width: 5px;\r\n\t  height: 5px;\r\n\t}\r\n\r\n\t::-webkit-scrollbar-track {\r\n\t  box-shadow: inset 0 0 5px var(--gray-02); \r\n\t  border-radius: 5px;\r\n\t}\r\n \r\n\t::-webkit-scrollbar-thumb {\r\n\t  background: var(--gray-05); \r\n\t  border-radius: 5px;\r\n\t}\r\n\r\n\t::-webkit-scrollbar-thumb:hover {\r\n\t  background: var(--gray-03); \r\n\t}\r\n</style>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
