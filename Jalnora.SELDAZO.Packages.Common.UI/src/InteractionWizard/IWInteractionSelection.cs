/*
 * Shows a modal dialog where the user picks one interaction variant for a given web form default.
 * The constructor fetches the variants from InteractionWizardController and builds a tree in which
 * each variant sits under folder nodes taken from its backslash-separated Category. The first
 * variant is preselected. Folder nodes cannot be selected, and choosing a variant node stores it
 * in SelectedVariant and refreshes the preview. Double-clicking the tree or pressing the button
 * closes the dialog with OK, while Escape closes it with Cancel. The caller reads SelectedVariant
 * afterwards.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.InteractionWizard;
using Jalnora.SELDAZO.Common.ThemesManagment;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.InteractionWizard
{
	public class IWInteractionSelection : Form
	{
		/// <summary>
		/// Passed to the controller to choose which variants are listed; only LoadTreeViewItems
		/// reads it.
		/// </summary>
		private readonly WebFormDefaults m_selectedWebFormDefault;

		private InteractionVariant selectedVariant;

		private IContainer components;

		private TreeView tw_InteractionVariants;

		private Label label1;

		private Label lbl_Name;

		private PictureBox img_preview;

		private GroupBox groupBox1;

		private Button button1;

		private Label lbl_CanBeCustomized;

		private Label label3;

		/// <summary>
		/// Result the caller reads after the dialog closes; it stays null when the controller
		/// returned no variants.
		/// </summary>
		public InteractionVariant SelectedVariant
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.selectedVariant;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.selectedVariant = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IWInteractionSelection(WebFormDefaults selectedWebFormDefault)
		{
			this.m_selectedWebFormDefault = selectedWebFormDefault;
			// Order matters: the tree view must exist before InitializeImages gives it an
			// ImageList and LoadTreeViewItems fills it.
			this.InitializeComponent();
			this.InitializeImages();
			this.LoadTreeViewItems();
			// UpdatePreview reads SelectedVariant without a null check, so it runs here only when
			// there is a variant; GenerateTree sets it to the first one, and an empty collection
			// leaves it null here.
			if (this.SelectedVariant != null)
			{
				this.UpdatePreview();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeImages()
		{
			// The keys "folder" and "theme" are the ones the tree nodes use, and BeforeSelect
			// tests "folder" to tell folders from variants.
			this.tw_InteractionVariants.ImageList = new ImageList();
			this.tw_InteractionVariants.ImageList.Images.Add("folder", Icons.Folder);
			this.tw_InteractionVariants.ImageList.Images.Add("theme", Icons.Theme);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadTreeViewItems()
		{
			new InteractionWizardController();
			ICollection<InteractionVariant> variants = InteractionWizardController.GetInteractionVariants(this.m_selectedWebFormDefault);
			TreeNode rootNode = this.GenerateTree(variants);
			this.tw_InteractionVariants.Nodes.Add(rootNode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private TreeNode GenerateTree(ICollection<InteractionVariant> variants)
		{
			TreeNode treeNode = new TreeNode("Available Interactions");
			treeNode.ImageKey = "folder";
			foreach (InteractionVariant variant in variants)
			{
				// For example, Category "Forms\Contact" gives the path ["Forms", "Contact"], so
				// the variant lands under root > Forms > Contact; an empty Category yields [""]
				// and a folder with empty text.
				string[] path = variant.Category.Split('\\');
				TreeNode treeBranch = GetTreeBranch(treeNode, path);
				TreeNode treeNode2 = new TreeNode(variant.Name);
				treeNode2.ImageKey = "theme";
				treeNode2.SelectedImageKey = "theme";
				treeNode2.Tag = variant;
				treeBranch.Nodes.Add(treeNode2);
				// The first variant in the collection's enumeration order becomes the default
				// selection.
				if (this.SelectedVariant == null)
				{
					this.SelectedVariant = variant;
				}
			}
			// Expands only the chain of first children from the root down, so the first branch
			// opens and the others stay collapsed.
			for (TreeNode result = treeNode; result != null; result = result.FirstNode)
			{
				result.Expand();
			}
			return treeNode;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static TreeNode GetTreeBranch(TreeNode result, string[] path)
		{
			// Each segment reuses an existing child with the same text or creates a folder node,
			// so variants sharing a category prefix share folders; if several children match, the
			// last one wins because the inner loop does not stop early.
			for (int num = 0; num < path.Length; num++)
			{
				string text = path[num];
				TreeNode treeNode = null;
				foreach (TreeNode current in result.Nodes)
				{
					if (current.Text == text)
					{
						treeNode = current;
					}
				}
				if (treeNode == null)
				{
					treeNode = new TreeNode(text);
					treeNode.ImageKey = "folder";
					result.Nodes.Add(treeNode);
				}
				result = treeNode;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void tw_InteractionVariants_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			// The root and every category node carry the "folder" key, so only variant nodes reach
			// AfterSelect.
			if (e.Node.ImageKey == "folder")
			{
				e.Cancel = true;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void tw_InteractionVariants_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Folders are blocked in BeforeSelect, so the Tag here is the variant that
			// GenerateTree stored.
			this.SelectedVariant = (e.Node.Tag as InteractionVariant);
			this.UpdatePreview();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdatePreview()
		{
			this.lbl_Name.Text = this.SelectedVariant.Name;
			this.img_preview.Image = this.SelectedVariant.Preview;
			// The button text and the customizable label depend only on whether ThemesCache.Colors
			// is empty, not on which variant is shown.
			if (ThemesCache.Colors.IsEmpty())
			{
				this.button1.Text = "Apply Changes";
				this.lbl_CanBeCustomized.Text = "No";
			}
			else
			{
				this.button1.Text = "Next";
				this.lbl_CanBeCustomized.Text = "Yes";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void tw_InteractionVariants_DoubleClick(object sender, EventArgs e)
		{
			// Closes with OK wherever the double-click lands, keeping whatever variant was last
			// selected.
			this.CloseDialog();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CloseDialog()
		{
			base.DialogResult = DialogResult.OK;
			base.Close();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void button1_Click(object sender, EventArgs e)
		{
			this.CloseDialog();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Only a bare Escape cancels; Escape with a modifier and all other keys fall through
			// to the base handling.
			if (Control.ModifierKeys == Keys.None && keyData == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout and text come from the form's resources, keyed by each control's name; this
		/// method also wires the tree and button events.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(IWInteractionSelection));
			this.tw_InteractionVariants = new TreeView();
			this.label1 = new Label();
			this.lbl_Name = new Label();
			this.img_preview = new PictureBox();
			this.groupBox1 = new GroupBox();
			this.button1 = new Button();
			this.lbl_CanBeCustomized = new Label();
			this.label3 = new Label();
			((ISupportInitialize)this.img_preview).BeginInit();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.tw_InteractionVariants, "tw_InteractionVariants");
			this.tw_InteractionVariants.Name = "tw_InteractionVariants";
			this.tw_InteractionVariants.BeforeSelect += this.tw_InteractionVariants_BeforeSelect;
			this.tw_InteractionVariants.AfterSelect += this.tw_InteractionVariants_AfterSelect;
			this.tw_InteractionVariants.DoubleClick += this.tw_InteractionVariants_DoubleClick;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.lbl_Name, "lbl_Name");
			this.lbl_Name.Name = "lbl_Name";
			componentResourceManager.ApplyResources(this.img_preview, "img_preview");
			this.img_preview.Name = "img_preview";
			this.img_preview.TabStop = false;
			componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.img_preview);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			componentResourceManager.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += this.button1_Click;
			componentResourceManager.ApplyResources(this.lbl_CanBeCustomized, "lbl_CanBeCustomized");
			this.lbl_CanBeCustomized.Name = "lbl_CanBeCustomized";
			componentResourceManager.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.lbl_CanBeCustomized);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.lbl_Name);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.tw_InteractionVariants);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "IWInteractionSelection";
			base.ShowIcon = false;
			((ISupportInitialize)this.img_preview).EndInit();
			this.groupBox1.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
