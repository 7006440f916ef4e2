/*
 * Base for pages shown in an embedded browser. A subclass supplies the page body through Html, and
 * this class supplies the shared head markup and passes field, property, text, error and event
 * updates on to its WebBrowser. A page can be built with an IJavascriptMethods object, which is
 * pointed back at the page and bound into the browser's script under its JsNamespace each time
 * Browser is assigned. Each forwarding method targets ContentFrame unless an overload takes a
 * frame. Browser must be assigned, by the second constructor or by a subclass, before any
 * forwarding method or PageHeadHtml is used.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace LanviRa.Utils.UI.Controls
{
	public abstract class WebPage
	{
		public static readonly string ToolsBaseUrl = "gx-file://./Packages\\LanviRa".Replace('\\', '/');
		public static readonly string GeminiJsUrl = ToolsBaseUrl + "/gemini/dist/gemini.js";
		public static readonly string GeminiModuleUrl = ToolsBaseUrl + "/gemini/dist/gemini/gemini.esm.js";
		public static readonly string GeminiCssUrl = ToolsBaseUrl + "/gemini/dist/gemini/gemini.css";

		/// <summary>
		/// Body markup that each concrete page supplies; the head markup comes separately from
		/// PageHeadHtml.
		/// </summary>
		public abstract string Html
		{
			get;
		}

		/// <summary>
		/// Returns an empty string; it is not virtual, so a subclass can only hide it with new.
		/// </summary>
		public string HtmlHeadClass
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return string.Empty;
			}
		}

		private readonly CefSharp.IFrame contentFrame;

		/// <summary>
		/// Frame given to every forwarding method that takes no frame argument; it is virtual so a
		/// subclass can return the frame it targets.
		/// </summary>
		public virtual CefSharp.IFrame ContentFrame
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return contentFrame; }
		}

		private readonly bool slowLoadingPage;

		public virtual bool SlowLoadingPage
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return slowLoadingPage; }
		}

		#region INTERFACES
		/// <summary>
		/// JsNamespace names the object both when the Browser setter binds it and in the head's
		/// BindObjectAsync call, so the two must agree; Parent lets its methods reach back to the
		/// page.
		/// </summary>
		public interface IJavascriptMethods
		{
			string JsNamespace
			{
				get;
			}
			WebPage Parent
			{
				get;
				set;
			}
		}
		#endregion

		public readonly IJavascriptMethods JavascriptMethodsClass;

		WebBrowser m_browser;

		public WebBrowser Browser
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return m_browser; }
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected set
			{
				m_browser = value;
				// Binding runs on every assignment, so a new browser gets the same methods object
				// bound again; with no methods object only the reference is stored.
				if (JavascriptMethodsClass != null)
					m_browser.BindCsharpClassToJscript(JavascriptMethodsClass.JsNamespace, JavascriptMethodsClass);
			}
		}

		/// <summary>
		/// Head template that holds a reference back to this page and is regenerated on each
		/// PageHeadHtml read.
		/// </summary>
		WebPageHeadHtml PageHead;

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public WebPage(IJavascriptMethods javascriptMethodsClass)
		{
			JavascriptMethodsClass = javascriptMethodsClass;
			// Parent is set before any browser exists, so calls from script can reach this page as
			// soon as binding happens.
			if (JavascriptMethodsClass != null)
				JavascriptMethodsClass.Parent = this;

			PageHead = new WebPageHeadHtml(this);
		}

		/// <summary>
		/// A page shown in a browser it is given at once: the methods object is bound to it.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public WebPage(IJavascriptMethods javascriptMethodsClass, WebBrowser browser) : this(javascriptMethodsClass)
		{
			Browser = browser;
		}

		/// <summary>
		/// Each read builds the head text again, and the template reads Browser and
		/// JavascriptMethodsClass.JsNamespace, so both must be set first.
		/// </summary>
		public string PageHeadHtml
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return PageHead.Html;
			}
		}

		#region METHODS
		/// <summary>
		/// Sets the UI element display value
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="fieldValue"></param>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFieldValue(string fieldName, string fieldValue)
		{
			Browser.SetFieldValue(fieldName, fieldValue, ContentFrame);
		}
		/// <summary>
		/// The overloads differ only in the value type, or in whether the caller gives the frame
		/// instead of ContentFrame.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, decimal ptyValue)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, string ptyValue)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, bool ptyValue)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, bool ptyValue, CefSharp.IFrame frame)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, frame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, string ptyValue, CefSharp.IFrame frame)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, frame);
		}
		/// <summary>
		/// Two forms: a JSON string the caller has already built, or loose parameters passed on to
		/// the browser's own overload.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RaiseEvent(string eventName, string jsonParameter)
		{
			Browser.RaiseEvent(eventName, jsonParameter, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RaiseEvent(string eventName, params Object[] parameters)
		{
			Browser.RaiseEvent(eventName, parameters, ContentFrame);
		}
		/// <summary>
		/// Sets the UI element display state
		/// </summary>
		/// <param name="value">true or false</param>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetEnable(string field, bool value)
		{
			Browser.SetEnabled(field, value, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetError(string fieldId, bool value)
		{
			Browser.SetError(fieldId, value, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetText(string fieldId, string value)
		{
			Browser.SetText(fieldId, value, ContentFrame);
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetText(string fieldId, string value, CefSharp.IFrame frame)
		{
			Browser.SetText(fieldId, value, frame);
		}
		#endregion

		public static class StaticPages
		{
			[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static StaticPages()
			{
				Processing = ToolsBaseUrl + "/ProcessingPage.html";
			}

			public static readonly string Processing;

		}

	}
}
