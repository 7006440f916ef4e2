/*
 * Hosts the editor for a pattern instance and picks one of two views: a panel offering to create
 * the instance, or the full inner instance editor. Initialize stores the site, instance and
 * factory, then ShowHideControls chooses the view. The create links and their pictures either tick
 * the apply-on-save checkbox directly, or first run a template wizard and then tick it. Both paths
 * end in LoadPatternEditorView, which sets _instanceLoaded. Until that flag is set, the forwarding
 * members return null or do nothing.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Editor;
using Artech.Packages.Patterns.Definition;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	public class LanviRaEditor : EditorContainerDynamic, IPatternEditor
	{
		/// <summary>
		/// Set to true only by LoadPatternEditorView and never reset. It guards every call into
		/// _instanceEditorControl, which exists from construction but has no document until it is
		/// loaded.
		/// </summary>
		private bool _instanceLoaded = false;
		private System.ComponentModel.IContainer components = null;
		private BaseEditor m_Site;
		private PatternBase m_Instance;
		private IPatternElementFactory m_Factory;
		/// <summary>
		/// Created in InitializeComponent only when not in design mode, so it stays null inside the
		/// Windows Forms designer.
		/// </summary>
		private InstanceEditorControl _instanceEditorControl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel CreateInstance;
		private System.Windows.Forms.LinkLabel CreateDefaultInstance;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Panel PanelEmptyDesigner;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox1;


		#region Constructor

		public LanviRaEditor()
		{
			InitializeComponent();
		}

		#endregion

		#region IPattenEditor Interface

		public Artech.Common.Framework.Commands.ICommandTarget CommandTarget
		{
			get 
			{ 
				if (_instanceLoaded)
					return _instanceEditorControl.CommandTarget;
				return null;
			}
		}

		public Control EditorControl
		{
			get {
				return this;
			}
		}

		public Icon Icon
		{
			get 
			{ 
				if (!_instanceLoaded)
					return null;
				return _instanceEditorControl.Icon; 
			}
		}

		public string Caption
		{
			get 
			{ 
				if (!_instanceLoaded)
					return null;
				else 
					return _instanceEditorControl.Caption; 
			}
		}

		/// <summary>
		/// The inner editor is disposed only if a document was loaded into it. The panel's label
		/// and links are disposed explicitly alongside the container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				label1.Dispose();
				PanelEmptyDesigner.Dispose();
				if(_instanceLoaded)
					_instanceEditorControl.Dispose();
				CreateInstance.Dispose();
				CreateDefaultInstance.Dispose();
			}
			base.Dispose(disposing);
		}

		public bool IsDefaultWebFormsResponsive(Artech.Architecture.Common.Objects.KBModel model){
			return WebFormDefaultsResolver.IsResponsive(model);
		}

		/// <summary>
		/// Both views start hidden so that exactly one is made visible below.
		/// </summary>
		public void ShowHideControls()
		{
			PanelEmptyDesigner.Visible = false;
			_instanceEditorControl.Visible = false;

			// The create panel is shown only when all three checks hold: the parent is a
			// Transaction, the parent has no pattern instance under the GarroTix GUID, and the
			// model's web forms default to responsive. For example, a Transaction that already has
			// that instance goes to the else branch and loads the inner editor at once.
			if (m_Instance.Parent is Artech.Genexus.Common.Objects.Transaction
				&& Artech.Packages.Patterns.Objects.PatternInstance.Get(m_Instance.Parent, LanviRa.Utils.Constants.GarroTixGUID) == null
				&& IsDefaultWebFormsResponsive(m_Instance.Model))
			{
				PanelEmptyDesigner.Visible = true;
			}
			else
			{
				_instanceEditorControl.Visible = true;
				LoadPatternEditorView();
			}
		}

		public void Initialize(Control site, PatternBase patternBase, IPatternElementFactory factory)
		{
			// The cast throws InvalidCastException if the site is not a BaseEditor.
			m_Site = (BaseEditor)site;
			m_Instance = patternBase;
			m_Factory = factory;
            // This must follow the assignments above, because ShowHideControls reads m_Instance
            // and its Parent and Model.
            ShowHideControls();
        }

		public void RefreshView(PatternInstanceElement from)
		{
			if (_instanceLoaded)
			{
				_instanceEditorControl.RefreshView(from);
			}
		}

		public void Release()
		{
			if (_instanceLoaded)
			{
				_instanceEditorControl.Release();
			}
		}
		#endregion

		private void LanviRaEditor_Load(object sender, EventArgs e)
		{
		}
        private void LoadPatternEditorView()
        {
			PanelEmptyDesigner.Visible = false;
            // The document is loaded before Initialize receives the site and factory. The flag is
            // set last, so the forwarding members reach the control only after both calls.
            _instanceEditorControl.LoadDocument(m_Instance);
            _instanceEditorControl.Visible = true;
            _instanceEditorControl.Initialize(m_Site, m_Instance, m_Factory);
            _instanceLoaded = true;
        }

		public void CreateDefaultInstance_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			CreateDefaultInstance_Action();
		}

		private void CreateDefaultInstance_Action(){
			// The as cast yields null when m_Instance is not a PatternInstance. The logging calls
			// below guard for this with ?.Model.
			SetApplyThisPatternOnSave(m_Instance as Artech.Packages.Patterns.Objects.PatternInstance);

            LoadPatternEditorView();
        }

        private void SetApplyThisPatternOnSave(Artech.Packages.Patterns.Objects.PatternInstance patternInstance)
        {
            // The preferred path finds a CheckBox named cbApplyPattern anywhere under the site's
            // active part editor and ticks it. Each failed step is logged to the event viewer and
            // then falls back to SetApplyThisPatternOnSaveOldCode.
            var editor = m_Site.ActiveControl as PatternVirtualPartItemEditor;
            string name = "cbApplyPattern";
            if (editor == null)
            {
                LanviRa.Utils.ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave Editor is null", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            if (editor.Controls == null)
            {
                LanviRa.Utils.ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave Controls is null", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            // Passing true searches nested child controls as well; only the first match is used.
            Control[] controls = editor.Controls.Find(name, true);
            if (controls.Length == 0)
            {
                LanviRa.Utils.ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave Controls.Length = 0", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            if (controls[0] is CheckBox)
            {
                (controls[0] as CheckBox).Checked = true;
                return;
            }
            else
            {
                LanviRa.Utils.ErrorHandler.ErrorToEventViewer($"SetApplyThisPatternOnSave {name} is not a checkbox", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
            }
        }

        private void SetApplyThisPatternOnSaveOldCode(Artech.Packages.Patterns.Objects.PatternInstance patternInstance)
        {
            // Fallback path: find the parent's virtual-part item whose pattern Id equals the
            // EntityServices Guid. FirstOrDefault gives null when there is no match, and then
            // nothing is changed.
            PatternVirtualPartItem patternVirtualPartItem = patternInstance
                .Parent.Parts.Get<PatternVirtualPart>()
                .Items
                .FirstOrDefault(pv =>
                (pv.Pattern.Id == K2BPattern.EntityServices.Guid));

            if (patternVirtualPartItem != null)
            {
                // Marking the site's document part dirty means the part will be treated as
                // modified.
                m_Site.DocumentPart.Dirty = true;
            }
        }

        private void CreateInstanceBasedOn()
		{
			Artech.Packages.Patterns.Objects.PatternInstance patternInstance = m_Instance as Artech.Packages.Patterns.Objects.PatternInstance;
			
			// Without an available theme, no instance is created. Answering Yes dispatches the
			// configuration command; either answer then returns.
			if(m_Instance.Model.HasAvailableThemeInKB() == false){
				DialogResult result_msgbox = MessageBox.Show(LanviRa.Resources.Messages.NoDesignSystemPatternMessage,LanviRa.Resources.Messages.NoDesignSystemCaption,MessageBoxButtons.YesNo);
				if(result_msgbox == DialogResult.Yes)
					RunDesingSystemConfugrationWizard();
				return;
			}
			
            // The settings are keyed by this string. They restore the wizard's size and position
            // before ShowDialog and save them afterwards, whatever the dialog result.
            LanviRa.Utils.UI.FormSizeAndPositionSettings positionSettings = new LanviRa.Utils.UI.FormSizeAndPositionSettings("PatternInstanceTemplateEditor");
            InstanceGeneratorWizardForm instanceGeneratorWizardForm = new InstanceGeneratorWizardForm(patternInstance);
            positionSettings.Restore(instanceGeneratorWizardForm);

            DialogResult dr = instanceGeneratorWizardForm.ShowDialog(Artech.Architecture.UI.Framework.Services.UIServices.Environment.MainWindow);
            positionSettings.Save(instanceGeneratorWizardForm);

            // Only OK applies the chosen template and switches views; any other result leaves the
            // create panel showing.
            if (dr == DialogResult.OK)
            {
                instanceGeneratorWizardForm.ApplyOption();
				SetApplyThisPatternOnSave(patternInstance);
                LoadPatternEditorView();
            }

        }

        private void CreateInstanceBasedOn_Click(object sender, LinkLabelLinkClickedEventArgs e)
		{
			CreateInstanceBasedOn();
		}

		private void label1_Click(object sender, EventArgs e)
		{

		}

		private void pictureBox1_Click(object sender, EventArgs e)
		{

		}

		private void pictureBox2_Click(object sender, EventArgs e)
		{
			// The picture clicks mirror the link clicks and move keyboard focus to the matching
			// link first.
			CreateDefaultInstance.Focus();
			CreateDefaultInstance_Action();

		}

		private void pictureBox3_Click(object sender, EventArgs e)
		{
			CreateInstance.Focus();
			CreateInstanceBasedOn();
		}

		private void label2_Click(object sender, EventArgs e)
		{

		}

		private void RunDesingSystemConfugrationWizard()
		{
			// Sends a fixed command key, a GUID plus the name ChangeInteraction, through the
			// shared UI command dispatcher.
			Artech.Architecture.UI.Framework.Services.UIServices.CommandDispatcher.Dispatch(new Artech.Common.Framework.Commands.CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "ChangeInteraction"));
		}

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

		private void Tree_SelectionChanged(object sender, EventArgs e)
		{
			EditorServicesHelper.UpdateServices(this);
		}

		/// <summary>
		/// The inner editor is added after the panel and docked to fill the control, while the
		/// panel keeps its fixed 854 by 149 size at 3,3. ShowHideControls therefore switches views
		/// through Visible rather than through layout.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanviRaEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.CreateInstance = new System.Windows.Forms.LinkLabel();
			this.CreateDefaultInstance = new System.Windows.Forms.LinkLabel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.PanelEmptyDesigner = new System.Windows.Forms.Panel();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.PanelEmptyDesigner.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(19, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(744, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Entity Services pattern is not applied to this transaction. Please select one of the following options:";
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// CreateInstance
			// 
			this.CreateInstance.AutoSize = true;
			this.CreateInstance.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CreateInstance.LinkColor = System.Drawing.Color.FromArgb(0, 86, 136);
			this.CreateInstance.Location = new System.Drawing.Point(472, 36);
			this.CreateInstance.Margin = new System.Windows.Forms.Padding(0);
			this.CreateInstance.Name = "CreateInstance";
			this.CreateInstance.Size = new System.Drawing.Size(201, 20);
			this.CreateInstance.TabIndex = 1;
			this.CreateInstance.TabStop = true;
			this.CreateInstance.Text = "Create based on template";
			this.CreateInstance.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CreateInstanceBasedOn_Click);
			// 
			// CreateDefaultInstance
			// 
			this.CreateDefaultInstance.AutoSize = true;
			this.CreateDefaultInstance.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CreateDefaultInstance.LinkColor = System.Drawing.Color.FromArgb(0, 86, 136);
			this.CreateDefaultInstance.Location = new System.Drawing.Point(117, 36);
			this.CreateDefaultInstance.Margin = new System.Windows.Forms.Padding(0);
			this.CreateDefaultInstance.Name = "CreateDefaultInstance";
			this.CreateDefaultInstance.Size = new System.Drawing.Size(246, 20);
			this.CreateDefaultInstance.TabIndex = 2;
			this.CreateDefaultInstance.TabStop = true;
			this.CreateDefaultInstance.Text = "Create with the default template";
			this.CreateDefaultInstance.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CreateDefaultInstance_LinkClicked);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(27, 30);
			this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(89, 89);
			this.pictureBox2.TabIndex = 4;
			this.pictureBox2.TabStop = false;
			this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
			// 
			// pictureBox3
			// 
			this.pictureBox3.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(382, 30);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(89, 89);
			this.pictureBox3.TabIndex = 5;
			this.pictureBox3.TabStop = false;
			this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
			// 
			// PanelEmptyDesigner
			// 
			this.PanelEmptyDesigner.Controls.Add(this.textBox2);
			this.PanelEmptyDesigner.Controls.Add(this.textBox1);
			this.PanelEmptyDesigner.Controls.Add(this.pictureBox3);
			this.PanelEmptyDesigner.Controls.Add(this.pictureBox2);
			this.PanelEmptyDesigner.Controls.Add(this.CreateDefaultInstance);
			this.PanelEmptyDesigner.Controls.Add(this.CreateInstance);
			this.PanelEmptyDesigner.Controls.Add(this.label1);
			this.PanelEmptyDesigner.Location = new System.Drawing.Point(3, 3);
			this.PanelEmptyDesigner.Name = "PanelEmptyDesigner";
			this.PanelEmptyDesigner.Size = new System.Drawing.Size(854, 149);
			this.PanelEmptyDesigner.TabIndex = 1;
			// 
			// textBox2
			// 
			this.textBox2.BackColor = System.Drawing.Color.White;
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox2.Location = new System.Drawing.Point(472, 56);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.Size = new System.Drawing.Size(197, 50);
			this.textBox2.TabIndex = 7;
			this.textBox2.Text = "Choose the template that best suits your scenario.";
			// 
			// textBox1
			// 
			this.textBox1.BackColor = System.Drawing.Color.White;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(117, 56);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(207, 63);
			this.textBox1.TabIndex = 6;
			this.textBox1.Text = "Create the instance using a general purpose template.\r\n";
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// LanviRaEditor
			// 
			this.Controls.Add(this.PanelEmptyDesigner);
			this.Name = "LanviRaEditor";
			if (!this.DesignMode)
			{
				this._instanceEditorControl = new InstanceEditorControl();
				this._instanceEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Controls.Add(this._instanceEditorControl);
			}
			this.Size = new System.Drawing.Size(1122, 803);
			this.Load += new System.EventHandler(this.LanviRaEditor_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.PanelEmptyDesigner.ResumeLayout(false);
			this.PanelEmptyDesigner.PerformLayout();
			this.ResumeLayout(false);
		}
    }    
}
