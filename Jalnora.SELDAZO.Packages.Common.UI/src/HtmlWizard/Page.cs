/*
 * Base class for wizard pages. Each page gets its own GUID identifier. Assigning its Container
 * copies the container's Browser onto the page. The field, text, error, enable and event helpers
 * then all act through that Browser on the container's content frame.
 */
using System;
using Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard;
using CefSharp;

namespace Jalnora.SELDAZO.Packages.Common.UI.HtmlWizard
{
	/// <summary>
	/// A page used by the WizardHtml dialog.
	/// </summary>
	public abstract class Page : PageBase
	{
		/// <summary>
		/// A new GUID is made for each instance, so pages differ by identifier unless a subclass
		/// overrides Identifier. WizardHtml uses it as the id of the page's menu item.
		/// </summary>
		private readonly string m_identifier = Guid.NewGuid().ToString();
		public abstract string Description { get; }
		public virtual string Identifier => m_identifier;
		private readonly bool m_applies = true;
		public virtual bool Applies => m_applies;
		public virtual void OnActivate()
		{
		}
		public virtual bool OnSkipped()
		{
			return true;  //By default a page can be skipped.
		}
		private Container m_container = null;
		/// <summary>
		/// The container that hosts the page.
		/// </summary>
		public Container Container
		{
			set {
				m_container = value;
				// Browser is taken from the container here, so the helpers below work only after
				// Container has been set. A null value throws at this line, because value.Browser
				// is read.
				Browser = m_container.Browser;
			}
			get { return m_container; }

		}
		public virtual void SetHtml(string html, IFrame frame)
		{
			Browser.SetHtml(html, frame);
		}
		public IFrame ContentFrame => Container.ContentFrame;
		/// <summary>
		/// Unlike ContentFrame, the preview frame comes from the browser by the name "preview", not
		/// from the container.
		/// </summary>
		public IFrame PreviewFrame => Browser.GetFrame("preview");
		public void SetFieldValue(string fieldName, string fieldValue)
		{
			Browser.SetFieldValue(fieldName, fieldValue, ContentFrame);
		}
		public void SetFieldPropertyValue(string fieldId, string ptyName, decimal ptyValue)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, ContentFrame);
		}

		public void SetFieldPropertyValue(string fieldId, string ptyName, string ptyValue)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, ContentFrame);
		}

		public void SetFieldPropertyValue(string fieldId, string ptyName, bool ptyValue)
		{
			Browser.SetFieldPropertyValue(fieldId, ptyName, ptyValue, ContentFrame);
		}

		public void RaiseEvent(string eventName, string jsonParameter)
		{
			Browser.RaiseEvent(eventName, jsonParameter, ContentFrame);
		}


		public void SetEnable(string field, bool value)
		{
			Browser.SetEnabled(field, value, ContentFrame);
		}

		public void SetError(string fieldId, bool value)
		{
			Browser.SetError(fieldId, value, ContentFrame);
		}

		public void SetText(string fieldId, string value)
		{
			Browser.SetText(fieldId, value, ContentFrame);
		}
	}
}
