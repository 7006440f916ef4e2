using System.Collections.Generic;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesHTMLEditor : LanviRa.Utils.UI.SELDAZOForm
	{
		#region Properties

		public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses Value
		{
			get
			{
				return this.m_value;
			}

			set
			{
				this.m_value = value;
			}
		}

		public string[] AvailableClasses
		{
			get
			{
				return this.m_themeClasses;
			}
			
			set
			{
				this.m_themeClasses = value;
			}
		}

		LanviRa.Utils.UI.Controls.WebBrowser Browser
		{
			get
			{
				if (!m_browserLoaded)
				{
					m_browserLoaded = true;

					// Retrieve the browser from the tags of the form's controls
					Stack<System.Windows.Forms.Control> stack = new Stack<System.Windows.Forms.Control>();
					stack.Push(this.FindForm());

					while (stack.Count > 0)
					{
						System.Windows.Forms.Control ctl = stack.Pop();

						if (ctl.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
						{
							this.m_browser = (LanviRa.Utils.UI.Controls.WebBrowser)ctl.Tag;
							break;
						}

						foreach (System.Windows.Forms.Control control in ctl.Controls)
							stack.Push(control);
					}
				}
				return this.m_browser;
			}
		}

		#endregion

		#region Events

		private void DeveloperToolsCtl_Click(object sender, System.EventArgs e)
		{
			if (this.Browser != null)
			{
				this.Browser.OpenDeveloperTools();
			}
		}


		#endregion

		#region Methods

		internal void CloseDialog(Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses value)
		{
			this.Value = value;
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>        
		/// Required method for Designer support - do not modify        
		/// the contents of this method with the code editor.        
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionalThemeClassesHTMLEditor));
			this.DeveloperToolsCtl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).BeginInit();
			this.SuspendLayout();
			// 
			// DeveloperToolsCtl
			// 
			this.DeveloperToolsCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DeveloperToolsCtl.Image = ((System.Drawing.Image)(resources.GetObject("DeveloperToolsCtl.Image")));
			this.DeveloperToolsCtl.Location = new System.Drawing.Point(561, 1);
			this.DeveloperToolsCtl.Name = "DeveloperToolsCtl";
			this.DeveloperToolsCtl.Size = new System.Drawing.Size(21, 22);
			this.DeveloperToolsCtl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.DeveloperToolsCtl.TabIndex = 0;
			this.DeveloperToolsCtl.TabStop = false;
			this.DeveloperToolsCtl.Click += new System.EventHandler(this.DeveloperToolsCtl_Click);
			// 
			// ConditionalThemeClassesHTMLEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(584, 361);
			this.Controls.Add(this.DeveloperToolsCtl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConditionalThemeClassesHTMLEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Conditional Theme Classes";
			((System.ComponentModel.ISupportInitialize)(this.DeveloperToolsCtl)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
    }
}
