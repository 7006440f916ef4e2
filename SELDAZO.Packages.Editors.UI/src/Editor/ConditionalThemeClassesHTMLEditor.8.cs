/*
 * Dialog form that keeps a conditional theme classes value and a list of available classes, opens
 * the developer tools of a web browser found in its control tree when the icon is clicked, and
 * closes with OK after storing a value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.SELDAZOForm
	{
		private LanviRa.Utils.UI.Controls.WebBrowser m_browser;
		private bool m_browserLoaded;

		public ConditionalThemeClasses Value { get; set; }
		public string[] AvailableClasses { get; set; }

		private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				// The flag is set before searching, so the search runs only once and a failed
				// search leaves Browser null from then on.
				if (!m_browserLoaded)
				{
					m_browserLoaded = true;
					// Despite the name this is a stack, so controls are searched depth-first and
					// the first WebBrowser found in a Tag is used.
					var queue = new Stack<Control>();
					queue.Push(this.FindForm());
					while (queue.Count > 0)
					{
						Control ctl = queue.Pop();
						if (ctl.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
						{
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)ctl.Tag;
							break;
						}
						foreach (Control innerCtl in ctl.Controls)
						{
							queue.Push(innerCtl);
						}
					}
				}
				return m_browser;
			}
		}

		private void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			if (Browser != null)
			{
				Browser.OpenDeveloperTools();
			}
		}

		internal void CloseDialog(ConditionalThemeClasses value)
		{
			// Value is stored before closing so a caller reading it after an OK result sees it.
			Value = value;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
