using System;
using System.Windows.Forms;

using CefSharp;
using CefSharp.Event;
using CefSharp.WinForms;
using System.IO;
using static LanviRa.Utils.Threading;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils.UI.Controls
{
	/// <summary>
	/// Wraps a ChromiumWebBrowser that is created lazily. HTML sent to a named frame goes into a
	/// per-frame queue. Only one load per frame runs at a time, and each load goes through that
	/// frame's own temporary .html file.
	/// </summary>
	public class WebBrowser
	{
		public const string LocalProtocolName = "gx-file";
		public const string LocalProtocol = LocalProtocolName + "://";
		public const string FileProtocolName = "file";
		public const string FileProtocol = FileProtocolName + ":///";
		public const string SetFieldValueFunctionName = "setFieldValue";

		ChromiumWebBrowser m_browser;
		public event EventHandler InitializationStatusChanged;
		public event EventHandler LoadingStateChanged;

		Control m_container;

		Dictionary<string, FrameState> FrameRequests;

		private ChromiumWebBrowser ChromiumCtl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The first read of any member that uses ChromiumCtl creates the browser and adds
				// it to the container, if one was given. After Close, the next read creates a new
				// browser.
				if (m_browser == null)
				{
					m_browser = new ChromiumWebBrowser("about:blank");
					m_browser.MenuHandler = new MenuHandler();
					m_browser.Tag = this;
					m_browser.LoadHtml("", WebBrowser.FileProtocol);

					m_browser.Dock = DockStyle.Fill; // Make control fill entire browser window, which is going to be its window to the outside of the object.
					m_browser.BrowserSettings.Javascript = CefState.Enabled; //Enable Javascript
					m_browser.IsBrowserInitializedChanged += IsBrowserInitializedChangedHandler;
					m_browser.LoadingStateChanged += LoadingStateChangedHandler;
					m_browser.FrameLoadStart += FrameLoadStarted;
					m_browser.FrameLoadEnd += FrameLoadEnded;
					m_browser.LoadError += LoadErrorHandler;
					if (m_container != null)
					{
						m_container.Controls.Add(m_browser);
					}

					// Page script from GetBaseScripts calls BindObjectAsync("csharp"), which
					// raises the ResolveObject handler registered here.
					BindCsharpClassToJscript("csharp", new JavascriptReferencedMethods());
				}
				return m_browser;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadingStateChangedHandler(object sender, LoadingStateChangedEventArgs e)
		{
			// Subscribers are notified only when loading has finished, not when it starts.
			if (e.IsLoading == false)
			{
				EventHandler handler = LoadingStateChanged;
				if (handler != null)
				{
					handler(sender, e);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FrameLoadStarted(object sender, FrameLoadStartEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FrameLoadEnded(object sender, FrameLoadEndEventArgs e)
		{
			ShowNextRequest(e.Frame.Name, e.Url);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadErrorHandler(object sender, LoadErrorEventArgs e)
		{
			// Aborted loads are not logged, but they still release the frame's queue below.
			if (e.ErrorCode != CefErrorCode.Aborted)
			{
				SELDAZOOutput.Error(string.Format("Error '{0}' ({1}) processing url '{2}' in frame '{3}'.", e.ErrorText, e.ErrorCode, e.FailedUrl, e.Frame == null ? null : e.Frame.Name));
			}
			// Failed loads also move the queue on; otherwise the frame would stay marked loading
			// and no later request for it would be shown.
			ShowNextRequest(e.Frame.Name, e.FailedUrl);
		}

		#region WebBrowser Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Close()
		{
			if (m_container != null)
			{
				if (m_container.Contains(m_browser))
				{
					m_container.Controls.Remove(m_browser);
				}
			}
			if (m_browser != null)
			{
				m_browser.Dispose();
			}
			// The next access to ChromiumCtl creates a new browser.
			m_browser = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void IsBrowserInitializedChangedHandler(object sender, EventArgs e)
		{
			EventHandler handler = InitializationStatusChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OpenDeveloperTools()
		{
			// Uses the field directly, so the browser must already have been created through
			// another member.
			m_browser.GetBrowser().ShowDevTools();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CloseDeveloperTools()
		{
			m_browser.GetBrowser().CloseDevTools();
		}

		///<summary>
		/// Is browser initialized
		///</summary>
		///<value> True is browser is initialized</value>    
		public bool IsInitialized
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ChromiumCtl.IsBrowserInitialized; }
		}

		///<summary>
		/// Is browser loading
		///</summary>
		///<value> True is browser is loading</value>    
		public bool IsLoading
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ChromiumCtl.IsLoading; }
		}

		private IBrowserSettings Settings
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ChromiumCtl.BrowserSettings; }
		}

		///<summary>
		/// Get the control 
		///</summary>
		///<value> ChromiumWebBrowser that represents the actual embedded browser </value>    
		///<returns> ChromiumWebBrowser that represents the actual embedded browser </returns>    
		public Control Control
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ChromiumCtl; }
		}

		///<summary>
		///gets or sets the allowed state of javascript
		///</summary>
		///<value> true, if javascript is allowed </value>    
		///<returns> true, if javascript is allowed </returns>    
		public bool EnableJavascript
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Settings.Javascript == CefState.Enabled; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Settings.Javascript = value ? CefState.Enabled : CefState.Disabled; }
		}

		///<summary>
		/// Default constructor. 
		///</summary>
		///<param name="container"> Parent control (may be null) </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WebBrowser(Control container)
		{
			FrameRequests = new Dictionary<string, FrameState>();
			m_container = container;
		}
		

		///<summary>
		/// Set the HTML used for browsing 
		///</summary>
		///<param name="html"> HTML to use for browsing </param>    
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetHtml(string html)
		{
			ChromiumCtl.LoadHtml(html, FileProtocol);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetHtml(string html, IFrame frame)
		{
			AddRequest(frame, html);
		}

		#endregion

		#region Frame Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddRequest(IFrame frame, string html)
		{
			// A null frame or null html is ignored silently.
			if (frame == null)
			{
				return;
			}
			if (html == null)
			{
				return;
			}
			// Enqueue first, then try to show. If the frame is busy, the request waits for the
			// current load to finish.
			lock (FrameRequests)
			{
				GetFrameState(frame.Name).Requests.Enqueue(new Request(frame, html));
				ShowNextRequest(frame.Name);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private FrameState GetFrameState(string frameName)
		{
			if (!FrameRequests.ContainsKey(frameName))
			{
				FrameRequests.Add(frameName, new FrameState());
			}
			return FrameRequests[frameName];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowNextRequest(string frameName, string url)
		{
			FrameState frameState;
			// A new iframe first reports a load of about:blank. Ignoring it keeps the frame marked
			// busy until the queued page itself has loaded.
			if (url == "about:blank")
			{
				return;
			}
			lock (FrameRequests)
			{
				frameState = GetFrameState(frameName);
				frameState.IsLoading.Value = false;
				ShowNextRequest(frameState);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowNextRequest(string frameName)
		{
			ShowNextRequest(GetFrameState(frameName));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowNextRequest(FrameState frameState)
		{
			Request request;
			string tempFileUrl;
			// One load per frame at a time. The next request waits until FrameLoadEnded or
			// LoadErrorHandler clears the flag.
			if (frameState.IsLoading.Value)
			{
				return;
			}
			if (frameState.Requests.Count <= 0)
			{
				return;
			}
			request = frameState.Requests.Dequeue();
			// A request whose frame is null or no longer valid is dropped, not retried. The rest
			// of the queue waits until the next request is added or the next load ends.
			if (request.frame == null)
			{
				return;
			}
			if (!request.frame.IsValid)
			{
				return;
			}
			// Each frame has its own temporary file, and each request for that frame overwrites
			// it just before its iframe is pointed at it.
			try
			{
				frameState.IsLoading.Value = true;
				if (frameState.TempFile == null)
				{
					frameState.TempFile = Path.ChangeExtension(Path.GetTempFileName(), ".html");
				}
				tempFileUrl = frameState.TempFile;
				File.WriteAllText(tempFileUrl, request.html);
				LoadURLInIframe(request.frame, new Uri(tempFileUrl).AbsoluteUri);
			}
			catch (IOException exception)
			{
				frameState.IsLoading.Value = false;
				ErrorHandler.ExceptionToAllLogs(exception, Context.Model);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadURLInIframe(IFrame frame, string url)
		{
			// Runs in the parent frame and sets the src of the element whose id equals the frame's
			// name, so each target iframe's id must match its name.
			frame.Parent.ExecuteJavaScriptAsync("document.getElementById('" + frame.Name + "').src = '" + url + "'", FileProtocol, 1);
		}


		#endregion


		///<summary>
		///Navigate to a local file url
		///</summary>
		///<param name="fileName"> File name</param>   
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void NavigateToFileUrl(string fileName)
		{
			ChromiumCtl.Load(fileName);
		}


		///<summary>
		///Attach .NET class to browser javascript context. This method can be called befor the browser has been initialized.
		///</summary>
		///<param name="bindAs"> Name to use in the javascript code to access the object </param> 
		///<param name="bindClass"> Instance of class to bind </param>    
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BindCsharpClassToJscript(string bindAs, object bindClass)
		{
			// Each call adds another handler. The IsBound check keeps a name from being registered
			// twice. With isAsync, the bound methods return promises in script.
			this.ChromiumCtl.JavascriptObjectRepository.ResolveObject += (object sender, JavascriptBindingEventArgs e) =>
			{
				if (e.ObjectName == bindAs)
				{
					if (e.ObjectRepository.IsBound(bindAs))
					{
						return;
					}
					e.ObjectRepository.Register(bindAs, bindClass, isAsync: true);
				}
			};
		}

		///<summary>
		/// Execute the javascript
		///</summary>
		///<param name="javaScript"> code to execute </param>    
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExecuteJavascript(string javaScript)
		{
			this.ChromiumCtl.ExecuteScriptAsync(javaScript);
		}

		///<summary>
		///Get a browser frame based on id
		///</summary>
		///<param name="frameId"> Id of the frame </param> 
		///<returns>IFrame</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IFrame GetFrame(string frameId)
		{
			return ChromiumCtl.GetBrowser().GetFrame(frameId);
		}

		///<summary>
		/// If an empty frame is passed, return the main frame.
		///</summary>
		///<param name="frame"> Frame to fix </param> 
		///<returns>Returns the actual frame to use</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IFrame FixFrame(IFrame frame)
		{
			// A null frame means the main frame.
			return frame != null ? frame : this.ChromiumCtl.GetMainFrame();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetValidFrame(IFrame frame, out IFrame vframe)
		{
			vframe = FixFrame(frame);
			return vframe != null && vframe.IsValid;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecuteJavascriptAsync(IFrame frame, string javascriptCode)
		{
			IFrame vframe;
			if (GetValidFrame(frame, out vframe))
			{
				vframe.ExecuteJavaScriptAsync(javascriptCode, "about:blank", 1);
				return;
			}
			// If the frame is gone, the code is logged instead of run.
			SELDAZOOutput.Error("Attempt to execute code in frame that is no longer valid. Code: \"" + javascriptCode + "\"");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetError(string fieldId, bool value, IFrame frame = null)
		{
			SetFieldPropertyValue(fieldId, "error", value, frame);
		}

		///<summary>
		///Set field value (Using the javascript setFieldValue function)
		///</summary>
		///<param name="fieldName"> Field Name</param>    
		///<param name="fieldValue"> Field value, in genexus format </param>    
		///<param name="frame"> frame object</param>    
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFieldValue(string fieldName, string fieldValue, IFrame frame = null)
		{
			// fieldValue is inserted as a raw script expression, so callers must pass a ready
			// literal, with strings already quoted.
			ExecuteJavascriptAsync(frame, "setFieldValue('" + fieldName + "', " + fieldValue + ");");
		}

		///<summary>
		///Set property value for a page field (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="fieldId"> Field Name</param>    
		///<param name="ptyName"> Property Name </param> 
		///<param name="ptyValue"> Property Value, that can be a number, boolean or string </param> 
		///<param name="frame"> frame object</param>      
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, decimal ptyValue, IFrame frame = null)
		{
			// Invariant culture keeps the decimal point. For example, 1.5 is written as 1.5, not
			// 1,5, which script would read as two expressions.
			ExecuteJavascriptAsync(frame, string.Format(CultureInfo.InvariantCulture, "document.getElementById('{0}').{1} = {2};", fieldId, ptyName, ptyValue));
		}

		///<summary>
		///Set property value for a page field (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="fieldId"> Field Name</param>    
		///<param name="ptyName"> Property Name </param> 
		///<param name="ptyValue"> Property Value, that can be a number, boolean or string </param> 
		///<param name="frame"> frame object</param>      
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, string ptyValue, IFrame frame = null)
		{
			ExecuteJavascriptAsync(frame, "document.getElementById('" + fieldId + "')." + ptyName + " = " + JavascriptHelpers.DelimitString(ptyValue) + ";");
		}

		///<summary>
		///Set property value for a page field (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="fieldId"> Field Name</param>    
		///<param name="ptyName"> Property Name </param> 
		///<param name="ptyValue"> Property Value, that can be a number, boolean or string </param> 
		///<param name="frame"> frame object</param>      
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFieldPropertyValue(string fieldId, string ptyName, bool ptyValue, IFrame frame = null)
		{
			ExecuteJavascriptAsync(frame, "document.getElementById('" + fieldId + "')." + ptyName + " = " + JavascriptHelpers.ToBoolean(ptyValue) + ";");
		}

		///<summary>
		///Set field enabled state (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="field"> Field Name</param>    
		///<param name="value"> Enabled state </param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetEnabled(string field, bool value, IFrame frame = null)
		{
			// Enabling removes the disabled attribute. The page's removeAttribute script also sets
			// the disabled property to false.
			if (value)
			{
				RemoveAttribute(field, "disabled", frame);
			}
			else
			{
				AddEmptyAttribute(field, "disabled", frame);
			}
		}
		///<summary>
		///Raise an event on javascript (inverse of C# event that we can raise on javascript)
		///</summary>
		///<param name="eventName"> event name</param> 
		///<param name="jsonParameter"> event javascript parameters delimited string</param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RaiseEvent(string eventName, string jsonParameter, IFrame frame = null)
		{
			// The JSON text reaches the handler as one string argument, not as a parsed object.
			// The whole call is wrapped as a string and run through executeJavascriptCode, so its
			// errors are reported back through handleJavascriptError.
			string paramTypesList = eventName + "(" + JavascriptHelpers.DelimitString(jsonParameter) + ")";
			ExecuteJavascriptAsync(frame, "executeJavascriptCode(" + JavascriptHelpers.DelimitString(paramTypesList) + ");");
		}

		///<summary>
		///Raise an event on javascript (inverse of C# event that we can raise on javascript)
		///</summary>
		///<param name="eventName"> event name</param> 
		///<param name="parameters"> event javascript parameters</param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RaiseEvent(string eventName, object[] parameters, IFrame frame = null)
		{
			int i;
			List<string> paramTypes;
			object curParam;

			paramTypes = new List<string>();

			// parameters must not be null. Only bool, int, decimal, string and null are converted.
			// Any other type throws before any script runs.
			for (i = 0; i < parameters.Length; i++)
			{
				curParam = parameters[i];
				if (curParam is bool)
				{
					paramTypes.Add(JavascriptHelpers.ToBoolean((bool)curParam));
					continue;
				}
				if (curParam is int || curParam is decimal)
				{
					// Invariant culture gives 2.5m as 2.5.
					paramTypes.Add(Convert.ToString(curParam, CultureInfo.InvariantCulture));
					continue;
				}
				if (curParam is string)
				{
					paramTypes.Add(JavascriptHelpers.DelimitString((string)curParam));
					continue;
				}
				if (curParam == null)
				{
					paramTypes.Add("null");
					continue;
				}
				throw new ArgumentOutOfRangeException("parameters", string.Format("Do not know how to convert '{0}' to a javascript event argument.", curParam));
			}
			ExecuteJavascriptAsync(frame, "executeJavascriptCode(" + JavascriptHelpers.DelimitString(eventName + "(" + string.Join(", ", paramTypes) + ")") + ");");
		}

		///<summary>
		///Set the inner text for an element in the page (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="field"> Field Name</param>    
		///<param name="text"> inner text </param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetText(string field, string text, IFrame frame = null)
		{
			string textValue = JavascriptHelpers.DelimitString(text);

			ExecuteJavascriptAsync(frame, "setText('" + field + "', " + textValue + ");");
		}

		///<summary>
		///Insert new attribute in element with empty value (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="field"> Field Name</param>    
		///<param name="attribute"> attribute name </param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEmptyAttribute(string field, string attribute, IFrame frame = null)
		{
			// The script literal '' gives the attribute an empty value.
			AddAttribute(field, attribute, "''", frame);
		}

		///<summary>
		///Insert new attribute in element (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="fieldId"> Field Name</param>    
		///<param name="attribute"> attribute name </param> 
		///<param name="value"> attribute value </param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddAttribute(string fieldId, string attribute, string value, IFrame frame = null)
		{
			// value is a raw script expression, not a string.
			ExecuteJavascriptAsync(frame, "addAttribute('" + fieldId + "', '" + attribute + "', " + value + ");");
		}

		///<summary>
		///Remove element attribute (Pass IFrame parameter with null value to use the current frame)
		///</summary>
		///<param name="field"> Field Name</param>    
		///<param name="attribute"> attribute name </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAttribute(string field, string attribute, IFrame frame = null)
		{
			ExecuteJavascriptAsync(frame, "removeAttribute('" + field + "', '" + attribute + "');");
		}

		///<summary>
		/// get base javascript code, for use in user interface
		///</summary>    
		///<returns>Javascript code </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetBaseScripts()
		{
			// This block must be included in every page or frame that receives the calls above,
			// because setFieldValue, addAttribute, removeAttribute, setText and
			// executeJavascriptCode are defined only here. Until the async binding completes,
			// csharp is undefined in the page.
			StringBuilder sb;
			sb = new StringBuilder();

			sb.AppendLine("<script type = \"text/javascript\">");
			sb.AppendLine("(");
			sb.AppendLine("  async function() {");
			sb.AppendLine("    await CefSharp.BindObjectAsync(\"csharp\");");
			sb.AppendLine("    }");
			sb.AppendLine(") ();");

			// Uncaught page errors are forwarded to the output log as warnings.
			sb.AppendLine("window.onerror = function(message, source, lineno, colno, error) {");
			sb.AppendLine("  csharp.handlePageError(message, source, lineno, colno);");
			sb.AppendLine("}");

			sb.AppendLine();

			sb.AppendLine("function setFieldValue( id, value) {");
			sb.AppendLine("  var item = document.getElementById(id);");
			sb.AppendLine("  if (item == null) {");
			sb.AppendLine("     csharp.javascriptErrorMessage('Cannot set value \"' + value + '\" to element with id:' + id);");
			sb.AppendLine("     return;");
			sb.AppendLine("  }");
			sb.AppendLine("  item.value = value;");
			sb.AppendLine("}");

			sb.AppendLine("function addAttribute( id, attribute, value) {");
			sb.AppendLine("  var item = document.getElementById(id);");
			sb.AppendLine("  if (item == null) {");
			sb.AppendLine("     csharp.javascriptErrorMessage('Cannot add attribute \"' + attribute + '\" to element with id:' + id);");
			sb.AppendLine("     return;");
			sb.AppendLine("  }");
			sb.AppendLine("  item.setAttribute(attribute, value);");
			sb.AppendLine("}");

			sb.AppendLine("function removeAttribute( id, attribute) {");
			sb.AppendLine("  var item = document.getElementById(id);");
			sb.AppendLine("  if (item == null) {");
			sb.AppendLine("     csharp.javascriptErrorMessage('Cannot remove attribute \"' + attribute + '\" from element with id:' + id);");
			sb.AppendLine("     return;");
			sb.AppendLine("  }");
			sb.AppendLine("  if(attribute == 'disabled')");
			sb.AppendLine("     item.disabled = false;");
			sb.AppendLine("  item.removeAttribute(attribute);");
			sb.AppendLine("}");

			sb.AppendLine("function setFieldProperty( id, property, value) {");
			sb.AppendLine("  var item = document.getElementById(id);");
			sb.AppendLine("  if (item == null) {");
			sb.AppendLine("     csharp.javascriptErrorMessage('Cannot set attribute ' + property + ' to element with id:' + id);");
			sb.AppendLine("     return;");
			sb.AppendLine("  }");
			sb.AppendLine("  item.setAttribute(property, value);");
			sb.AppendLine("}");

			sb.AppendLine("function executeJavascriptCode( javascriptCode) {");
			sb.AppendLine("   try {");
			sb.AppendLine("      eval(javascriptCode);");
			sb.AppendLine("   }");
			sb.AppendLine("   catch (e) {");
			// fileName, lineNumber and columnNumber are not standard Error properties; when they
			// are absent, only the message is reported.
			sb.AppendLine("     if (e.fileName === undefined) {");
			sb.AppendLine("        csharp.handleJavascriptError('Error \"'+e.message+'\"', javascriptCode);");
			sb.AppendLine("     }");
			sb.AppendLine("     else {");
			sb.AppendLine("        csharp.handleJavascriptError('Error \"'+e.message+'\" in file '+e.fileName+' ('+e.lineNumber+','+e.columnNumber+')', javascriptCode);");
			sb.AppendLine("     }");
			sb.AppendLine("   }");
			sb.AppendLine("}");

			sb.AppendLine("function setText( id, value) {");
			sb.AppendLine("  var item = document.getElementById(id);");
			sb.AppendLine("  if (item == null) {");
			sb.AppendLine("     csharp.javascriptErrorMessage('Cannot find element with id \"' + id + '\" to set text value to.');");
			sb.AppendLine("     return;");
			sb.AppendLine("  }");
			sb.AppendLine("  item.innerText = value;");
			sb.AppendLine("}");

			sb.AppendLine("</script>");

			return sb.ToString();
		}



		#region Private Classes

		/// <summary>
		/// Page script calls these as handlePageError, javascriptErrorMessage and
		/// handleJavascriptError, the camel-cased forms of the names below.
		/// </summary>
		private class JavascriptReferencedMethods
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void HandlePageError(string message, string source, int lineno, int colno)
			{
                SELDAZOOutput.Warning(string.Format("Error on page: '{0}', source '{1}' (line:{2}, col:{3}).", message, source, lineno, colno));
			}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void JavascriptErrorMessage(string message)
			{
                SELDAZOOutput.Warning("Javascript error: '" + message + "'.");
			}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void HandleJavascriptError(string message, string javascriptCode)
			{
                SELDAZOOutput.Warning("Error '" + message + "' executing javascript: '" + javascriptCode + "'.");
			}
		}

		/// <summary>
		/// Clears the model so no context menu items are shown, and reports every command as
		/// handled.
		/// </summary>
		private class MenuHandler : IContextMenuHandler
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, global::CefSharp.IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
			{
				model.Clear();
			}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, global::CefSharp.IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
			{
				return true;
			}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, global::CefSharp.IBrowser browser, IFrame frame)
			{
			}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool RunContextMenu(IWebBrowser chromiumWebBrowser, global::CefSharp.IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
			{
				return false;
			}
		}

		/// <summary>
		/// One per frame name. IsLoading is set when a request's load is started and cleared when
		/// that frame reports a load end or error.
		/// </summary>
		private class FrameState
		{
			public SafeFlag IsLoading;
			public Queue<Request> Requests;
			public string TempFile;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public FrameState()
			{
				IsLoading = new SafeFlag(false);
				Requests = new Queue<Request>();
			}
		}

		private struct Request
		{
			public IFrame frame;
			public string html;
			public Guid guid;


			[MethodImpl(MethodImplOptions.NoInlining)]
			public Request(IFrame frame, string html)
			{
				this.frame = frame;
				this.html = html;
				guid = Guid.NewGuid();
			}
		}
		#endregion
	}
}
