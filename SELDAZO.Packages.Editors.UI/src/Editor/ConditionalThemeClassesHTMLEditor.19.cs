/*
 * Dialog that edits a ConditionalThemeClasses value through an HTML view. The Browser property
 * finds that view lazily, by a depth-first walk of the form's controls for one whose Tag holds a
 * WebBrowser. The developer-tools picture box uses that browser, and CloseDialog ends the dialog
 * with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework.Services;
using API = Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.UI.Framework.Helper;
using System.Runtime.InteropServices;
using LanviRa.Utils.UI.Controls;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.SELDAZOForm
	{
		WebBrowser m_browser;
		bool m_browserLoaded;

		private WebBrowser Browser
		{
			get
			{
				if ( m_browserLoaded )
					return m_browser;

				// The flag is set before the search, so a failed search runs only once and later
				// reads return null.
				m_browserLoaded = true;

				// Finding the webbrowser
				Stack<Control> subControls = new Stack<Control>();
				subControls.Push( this.FindForm() );
				while ( subControls.Count > 0 )
				{
					Control ctrl = subControls.Pop();
					if ( ctrl.Tag is WebBrowser )
					{
						m_browser = (WebBrowser) ctrl.Tag;
						return m_browser;
					}
					foreach ( Control child in ctrl.Controls )
					{
						subControls.Push( child );
					}
				}
				return m_browser;
			}
		}

		public ConditionalThemeClasses Value { get; set; }
		public string[] AvailableClasses { get; set; }
		#region Event Handling
		private void DeveloperToolsCtl_Click( object sender, EventArgs e )
		{
			var browser = this.Browser;
			if ( browser != null )
				browser.OpenDeveloperTools();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Stores the value before closing, so the caller can read Value after the dialog returns
		/// OK.
		/// </summary>
		internal void CloseDialog( ConditionalThemeClasses value )
		{
			Value = value;

			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion
	}
}
