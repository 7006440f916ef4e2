/*
 * Dialog form for editing a ConditionalThemeClasses value: CloseDialog stores the result and
 * closes with OK, and a corner picture box opens developer tools on a browser found by walking the
 * form's control tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : K2BForm
	{
		public ConditionalThemeClasses Value { get; set; }

		public string[] AvailableClasses { get; set; }

		private LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if ( !m_browserLoaded )
				{
					// The flag is set before searching, so the tree walk runs at most once. If no
					// control's Tag holds a browser, m_browser stays null and the click handler's
					// null-conditional call does nothing.
					m_browserLoaded = true;
					var pending = new Stack<Control>();
					pending.Push( this.FindForm() );
					while ( pending.Count > 0 )
					{
						Control control = pending.Pop();
						if ( control.Tag is LanviRa.Utils.UI.Controls.WebBrowser )
						{
							m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)control.Tag;
							break;
						}
						foreach ( Control child in control.Controls )
							pending.Push( child );
					}
				}
				return m_browser;
			}
		}

		private void DeveloperToolsCtl_Click( object sender, EventArgs e )
		{
			this.Browser?.OpenDeveloperTools();
		}

		internal void CloseDialog( ConditionalThemeClasses value )
		{
			this.Value = value;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof( ConditionalThemeClassesHTMLEditor ) );
			this.DeveloperToolsCtl = new PictureBox();
			( (ISupportInitialize)( this.DeveloperToolsCtl ) ).BeginInit();
			this.SuspendLayout();
			// 
			// DeveloperToolsCtl
			// 
			this.DeveloperToolsCtl.Anchor = ( (AnchorStyles)( ( AnchorStyles.Top | AnchorStyles.Right ) ) );
			this.DeveloperToolsCtl.Image = ( (Image)( resources.GetObject( "DeveloperToolsCtl.Image" ) ) );
			this.DeveloperToolsCtl.Location = new Point( 561, 1 );
			this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
			this.DeveloperToolsCtl.Size = new Size( 21, 22 );
			this.DeveloperToolsCtl.SizeMode = PictureBoxSizeMode.StretchImage;
			this.DeveloperToolsCtl.TabIndex = 0;
			this.DeveloperToolsCtl.TabStop = false;
			this.DeveloperToolsCtl.Click += new EventHandler( this.DeveloperToolsCtl_Click );
			// 
			// ConditionalThemeClassesHTMLEditor
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size( 584, 361 );
			this.Controls.Add( this.DeveloperToolsCtl );
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Icon = ( (Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConditionalThemeClassesHTMLEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Conditional Theme Classes";
			( (ISupportInitialize)( this.DeveloperToolsCtl ) ).EndInit();
			this.ResumeLayout( false );
		}
	}
}
