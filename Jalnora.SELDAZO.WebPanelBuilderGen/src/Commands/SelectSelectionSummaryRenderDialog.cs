/*
 * A modal picker that shows each layout with a selection summary as a large-icon tile, plus a
 * fixed "no summary" tile, and returns the chosen layout. The constructor loads the layouts, then
 * builds the tiles, which resets the selection and selects the first tile. OK or Enter copies the
 * selected tile's Tag into SelectedLayout with an OK result. Escape or Cancel close with Cancel
 * and leave it null. Picking the "no summary" tile also gives null with OK, because that item has
 * no Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.ImageHandling;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	public class SelectSelectionSummaryRenderDialog : Form
	{
		readonly KBModel m_Model;
		readonly List<LayoutObject> m_layouts;
		LayoutObject m_selectedLayout;

		private IContainer components;
		private Button btn_Cancel;
		private Button btn_OK;
		private FontDialog fontDialog1;
		private ListView folderListView;

		public LayoutObject SelectedLayout { get { return m_selectedLayout; } }

		public SelectSelectionSummaryRenderDialog(KBModel model)
		{
			m_Model = model;
			m_layouts = new List<LayoutObject>();
			// This must run before the two calls below, because it creates the list view and OK
			// button they use. UpdateList must also run before UpdateOptionsView, which iterates
			// m_layouts.
			InitializeComponent();
			UpdateList();
			UpdateOptionsView();
			folderListView.View = View.LargeIcon;
			folderListView.MultiSelect = false;
		}

        void UpdateList()
        {
            m_layouts.Clear();
            m_layouts.AddRange(LayoutObjectCache.GetAllLayoutsWithSelectionSummary(m_Model));
        }

        void UpdateOptionsView()
        {
            m_selectedLayout = null;
            folderListView.Visible = true;
            btn_OK.Enabled = true;
            ImageList folderImageList = new ImageList();
            folderImageList.ColorDepth = ColorDepth.Depth32Bit;
            // The 755x755 preview bitmaps added below are shown at this 160x160 size.
            folderImageList.ImageSize = new Size(160, 160);
            folderListView.LargeImageList = folderImageList;
            folderListView.Items.Clear();
            folderImageList.Images.Add("PELRETEC-Layout", LanviRa.Resources.UI.Images.WebPanelDesignerLogo);
            folderImageList.Images.Add("PELRETEC-NoSummary", LanviRa.Resources.UI.Images.NoSummary_Preview);
            folderListView.Items.Add("PELRETEC-NoSummary", LanviRa.Resources.Messages.ConfigureSelectionSummary_NoSummary, "PELRETEC-NoSummary");

            foreach (LayoutObject layout in m_layouts)
            {
                Artech.Genexus.Common.Objects.Image objImage = null;
                if (layout.SelectionSummaryPositionPreview != null)
                {
                    KBObject previewObject = layout.SelectionSummaryPositionPreview.GetKBObject(m_Model);
                    if (previewObject is Artech.Genexus.Common.Objects.Image)
                    {
                        objImage = previewObject as Artech.Genexus.Common.Objects.Image;
                        // The preview's key names its image, so the tile added later can refer to
                        // it.
                        folderImageList.Images.Add(previewObject.Key.ToString(), ImageUtils.GetBitmapFromImage(objImage, 755, 755));
                    }
                }
                string imageName;
                if (objImage != null)
                    imageName = objImage.Key.ToString();
                else
                    imageName = "PELRETEC-Layout";
                string description = layout.Layout.Description;
                // Descriptions shared by more than one layout get the qualified name added, so two
                // "Grid" layouts show as "Grid (qualified name)" and can be told apart.
                if (m_layouts.Count(l => l.Layout.Description == description) > 1)
                    description = description + " (" + layout.Layout.QualifiedName + ")";
                folderListView.Items.Add(layout.Layout.Key.ToString(), description, imageName).Tag = layout;
            }

            // The "no summary" tile is always added first, so it is the default choice.
            if (folderListView.Items.Count > 0)
                folderListView.Items[0].Selected = true;
        }

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Escape is handled here because the form sets no CancelButton.
			if (keyData == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return true;
			}
			else if ((keyData == Keys.Return))
			{
				CloseDialog();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void CloseDialog()
		{
            // With no tile selected, the form closes without setting OK, and SelectedLayout stays
            // null.
            if (folderListView.SelectedItems.Count > 0)
            {
                DialogResult = DialogResult.OK;
                m_selectedLayout = folderListView.SelectedItems[0].Tag as LayoutObject;
            }
            Close();
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            CloseDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btn_Cancel = new Button();
            this.btn_OK = new Button();
            this.fontDialog1 = new FontDialog();
            this.folderListView = new ListView();
            this.SuspendLayout();
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btn_Cancel.DialogResult = DialogResult.Cancel;
            this.btn_Cancel.Location = new Point(417, 370);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new Size(75, 23);
            this.btn_Cancel.TabIndex = 8;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btn_OK.Location = new Point(336, 370);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new Size(75, 23);
            this.btn_OK.TabIndex = 9;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new EventHandler(this.btn_OK_Click);
            // 
            // folderListView
            // 
            this.folderListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.folderListView.Location = new Point(12, 13);
            this.folderListView.Name = "folderListView";
            this.folderListView.Size = new Size(480, 351);
            this.folderListView.TabIndex = 5;
            this.folderListView.UseCompatibleStateImageBehavior = false;
            // 
            // SelectSelectionSummaryRenderDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(504, 399);
            this.Controls.Add(this.folderListView);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectSelectionSummaryRenderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select Layout";
            this.ResumeLayout(false);
        }
    }
}
