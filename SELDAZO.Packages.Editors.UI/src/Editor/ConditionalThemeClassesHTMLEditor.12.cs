/*
 * Runs a dialog that carries a ConditionalThemeClasses value and a list of available class names,
 * backed by a web browser found in its control tree. The Browser property searches the form's
 * controls once for a control whose Tag is a WebBrowser and caches what it finds. The
 * developer-tools icon built in InitializeComponent opens that browser's developer tools.
 * CloseDialog stores the chosen value and ends the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
   public partial class ConditionalThemeClassesHTMLEditor : K2BForm
   {
      public ConditionalThemeClasses Value { get; set; }

      public string[] AvailableClasses { get; set; }

      /// <summary>
      /// Gets the browser.
      /// </summary>
      /// <value>The browser.</value>
      private LanviRa.Utils.UI.Controls.WebBrowser Browser
      {
         get
         {
            if (!m_browserLoaded)
            {
               Stack<Control> controls = new Stack<Control>();

               controls.Push(this.FindForm());
               // The flag is set before the search, so if no match is found the property keeps
               // returning null and never searches again.
               m_browserLoaded = true;
               while (controls.Count > 0)
               {
                  Control c = controls.Pop();

                  // Matches on the Tag rather than the control's own type, and stops at the first
                  // hit; because children go on a stack, the search is depth-first.
                  if (c.Tag is LanviRa.Utils.UI.Controls.WebBrowser)
                  {
                     m_browser = c.Tag as LanviRa.Utils.UI.Controls.WebBrowser;
                     break;
                  }
                  else
                  {
                     foreach (Control element in c.Controls)
                     {
                        controls.Push(element);
                     }
                  }
               }
            }

            return m_browser;
         }
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private void DeveloperToolsCtl_Click(object sender, EventArgs e)
      {
         // When no browser was found, the click does nothing.
         this.Browser?.OpenDeveloperTools();
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      internal void CloseDialog(ConditionalThemeClasses value)
      {
         // Value is set before closing so a caller reading it after ShowDialog returns OK sees the
         // new value.
         this.Value = value;
         this.DialogResult = DialogResult.OK;
         this.Close();
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      protected override void Dispose(bool disposing)
      {
         // components stays null when the designer added no components needing disposal.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
   }
}
