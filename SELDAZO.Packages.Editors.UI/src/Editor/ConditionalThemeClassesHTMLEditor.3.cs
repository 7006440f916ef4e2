/*
 * Dialog that holds a ConditionalThemeClasses result and the available class names; its
 * developer-tools icon opens tools for a web browser found among the form's controls, and
 * CloseDialog stores the chosen value and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : SELDAZOForm
	{
		#region Fields

		WebBrowser m_browser;
		bool m_browserLoaded;
		#endregion

		#region Events

		void DeveloperToolsCtl_Click(object sender, EventArgs e)
		{
			if (Browser != null)
				Browser.OpenDeveloperTools();
		}
		#endregion

		#region Properties

		public ConditionalThemeClasses Value { get; set; }

		public string[] AvailableClasses { get; set; }

		WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					// Set before searching, so the control tree is walked only once; if no match
					// exists, Browser stays null on every later read.
					m_browserLoaded = true;

					// Depth-first walk from the form, stopping at the first control whose Tag
					// holds a WebBrowser.
					Stack<Control> stack = new Stack<Control>();
					stack.Push(FindForm());
					while (stack.Count > 0)
					{
						Control control = stack.Pop();
						if (control.Tag is WebBrowser)
						{
							m_browser = (WebBrowser)control.Tag;
							break;
						}
						else
						{
							foreach (Control childControl in control.Controls)
								stack.Push(childControl);
						}
					}
				}
				return m_browser;
			}
		}
		#endregion

		#region Internal methods
		internal void CloseDialog(ConditionalThemeClasses value)
		{
			Value = value;
			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion
	}
}
