/*
 * Base for HTML wizard pages shown in a WebBrowser control. The constructor links the page's
 * JavaScript-callable object back to the page and creates the generator for the page head. Setting
 * Browser binds that object into the browser under JsNamespace. The static URLs are built once
 * from a relative package path and are read by the head generator, which also calls into Browser,
 * so Browser must be set before PageHeadHtml is read.
 */
using System.Runtime.CompilerServices;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard
{
	public abstract class PageBase
	{
		public PageBase(IJavascriptMethods javascriptMethodsClass)
		{
			JavascriptMethodsClass = javascriptMethodsClass;
			// Gives the bound methods object a way back to this page when script calls into it.
			JavascriptMethodsClass.Parent = this;
			PageHead = new PageHeadHtml(this);
		}

		static PageBase()
		{
			ToolsBaseUrl = "gx-file://./" + @"Packages\LanviRa".Replace('\\', '/');
			GeminiJsUrl = ToolsBaseUrl + "/gemini/dist/gemini.js";
			GeminiModuleUrl = ToolsBaseUrl + "/gemini/dist/gemini/gemini.esm.js";
			GeminiCssUrl = ToolsBaseUrl + "/gemini/dist/gemini/gemini.css";
		}
		public abstract string Html { get; }
		public virtual bool SlowLoadingPage
		{
			get
			{
				return m_slowLoadingPage;
			}
		}

		readonly bool m_slowLoadingPage = false;
		public string HtmlHeadClass
		{
			get
			{
				return string.Empty;
			}
		}
		public abstract string JsNamespace { get; }

		public readonly IJavascriptMethods JavascriptMethodsClass;

		WebBrowser m_browser = null;

		public WebBrowser Browser
		{
			get
			{
				return m_browser;
			}
			protected set
			{
				m_browser = value;
				// JsNamespace must match the name the head script passes to
				// CefSharp.BindObjectAsync, which it does because both read the same property.
				m_browser.BindCsharpClassToJscript(JsNamespace, JavascriptMethodsClass);
			}
		}

		public interface IJavascriptMethods
		{
			PageBase Parent { set; }
		}

		public static string ToolsBaseUrl;

		public static string GeminiJsUrl;
		public static string GeminiModuleUrl;
		public static string GeminiCssUrl;

		public static class StaticPages
		{
			public static string Processing;

			static StaticPages()
			{
				// Reading ToolsBaseUrl runs PageBase's static constructor first, so this prefix is
				// already set.
				Processing = ToolsBaseUrl + "/ProcessingPage.html";
			}
		}

		public static class Images
		{
			static Images()
			{
				ChevronUp = ToolsBaseUrl + "/gemini/dist/gemini/assets/navigation/chevron-up.svg";
				ChevronDown = ToolsBaseUrl + "/gemini/dist/gemini/assets/navigation/chevron-down.svg";
				Edit = ToolsBaseUrl + "/gemini/dist/gemini/assets/gemini-tools/edit.svg";
			}
			public static string ChevronUp;
			public static string ChevronDown;
			public static string Edit;
		}

		public string PageHeadHtml
		{
			get
			{
				return PageHead.Html;
			}
		}

		private PageHeadHtml PageHead;
	}
}
