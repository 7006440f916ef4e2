/*
 * Dialog that holds a conditional theme classes value and a list of class names. CloseDialog
 * stores the chosen value and closes the form with OK. The developer tools button reaches a web
 * browser found among the form's controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.K2BForm
	{
		Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses _Value;
		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses Value { get => _Value; set => _Value = value; }
		string[] _AvailableClasses;
		public string[] AvailableClasses { get => _AvailableClasses; set => _AvailableClasses = value; }
		public ConditionalThemeClassesHTMLEditor()
		{
			InitializeComponent();
		}

		LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					// The flag is set before searching, so the search runs at most once, even when
					// no control carries a browser.
					m_browserLoaded = true;

					// Depth-first walk from the containing form; the first control whose Tag is a
					// WebBrowser is used.
					Stack<Control> stack = new Stack<Control>();
					stack.Push(FindForm());

					while (stack.Count > 0)
					{
						Control control = stack.Pop();

						if (control.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
						{
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)control.Tag;
							break;
						}

						foreach (Control child in control.Controls)
							stack.Push(child);
					}
				}

				return m_browser;
			}
		}
		private void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			var browser = Browser;
			// Does nothing while no browser has been found.
			browser?.OpenDeveloperTools();
		}

		internal void CloseDialog(Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses value)
		{
			Value = value;
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}
	}
}
